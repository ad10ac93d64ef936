// Stands in for the platform's kinds of data records (how a record is opened; here all share one store).
namespace Cpl_Net
{
    public enum DtaType
    {
        DataItem = 0,
        ObjectExpr = 1,
        Block = 2,
        LINE = 3,
        FRAME = 4,
    }
}
