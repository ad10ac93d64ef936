// Stands in for the platform's kinds of change recorded for a drawing item.
namespace Ath_CSharp.Interfaces
{
    public enum DWGItemChangeType
    {
        Added = 1,
        Modified = 2,
        Erased = 3,
    }
}
