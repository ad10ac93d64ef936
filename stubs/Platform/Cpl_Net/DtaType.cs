// Stands in for the platform's kinds of data record; the spellings of the entity record share one value.
namespace Cpl_Net
{
    public enum DtaType
    {
        Entity = 0,
        ENTITY = 0,
        ObjectExpr = 0,
        DataItem = 1,
        Block = 2,
        LINE = 3,
        FRAME = 4,
    }
}
