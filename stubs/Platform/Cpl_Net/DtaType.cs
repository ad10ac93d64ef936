// Stands in for the platform's kinds of data a data pointer opens (configuration, drawing dictionaries, object data, data trees); the two spellings of the entity record share one value.
namespace Cpl_Net
{
    public enum DtaType
    {
        Memory = 0,
        LIB = 1,
        Library = 2,
        LOBJ = 3,
        LDIC = 4,
        dictionary = 5,
        DictionaryItem = 6,
        DictionaryFolder = 7,
        Ename = 8,
        ENTITY = 9,
        Entity = 9,
        ACAD_OBJECT = 11,
        GDXAME = 12,
        BarDef = 13,
        OBJECT = 14,
        ObjectExpr = 15,
        OBJNUM = 16,
        FRAME = 17,
        NODE = 18,
        LINE = 19,
        GEOMETRY = 20,
        Block = 21,
        CSM_STAIR = 22,
        CSM_BGRDB = 23,
        ATE_BGRDB = 24,
        BGRLIB = 25,
        DataItem = 26,
        DATAITEM = 27,
        kReadWriteMode = 28,
    }
}
