// Stands in for the platform's kinds of data record; the two spellings of the entity record share one value.
namespace Cpl_Net
{
    public enum DtaType
    {
        Entity = 0,
        ENTITY = 0,
        NODE = 1,
    }
}
