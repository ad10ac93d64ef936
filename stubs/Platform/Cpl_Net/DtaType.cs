// Stands in for the platform's kinds of data access: through a library, an object, an entity, its geometry or a data tree.
namespace Cpl_Net
{
    public enum DtaType
    {
        Library = 0,
        OBJNUM = 1,
        GEOMETRY = 2,
        ENTITY = 3,
        OBJECT = 4,
        DATAITEM = 5,
    }
}
