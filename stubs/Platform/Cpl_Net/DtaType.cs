// Stands in for the platform's kinds of data a data pointer opens.
namespace Cpl_Net
{
    public enum DtaType
    {
        kReadWriteMode = 0,
    }
}
