// Stands in for the platform's library types: one bit per library of the classic edition (all within ALL), the SCC edition's types above them.
namespace Ath_CSharp.Models.Libs
{
    [System.Flags]
    public enum LibraryType : long
    {
        None = 0,
        ESHEET = 1L << 0,
        BAR = 1L << 1,
        DRILL = 1L << 2,
        BANISTER = 1L << 3,
        PIPE = 1L << 4,
        OBSTACLE = 1L << 5,
        CSHEET = 1L << 6,
        WORK = 1L << 7,
        HOLE = 1L << 8,
        ELEM = 1L << 9,
        HALF = 1L << 10,
        GRID = 1L << 11,
        REGION = 1L << 12,
        BGR_OBJECT = 1L << 13,
        JOIN = 1L << 14,
        STAIR = 1L << 15,
        LEADER = 1L << 16,
        FLOOR = 1L << 17,
        RASTER = 1L << 18,
        SCORD = 1L << 19,
        JOIN_TYPE = 1L << 20,
        PANEL = 1L << 21,
        SURFACE = 1L << 22,
        APPENDIX = 1L << 23,
        WALL = 1L << 24,
        Symbol = 1L << 25,
        Text = 1L << 26,
        Leader2 = 1L << 27,
        Macros = 1L << 28,
        DXF = 1L << 29,

        /// <summary>Every library of the classic edition.</summary>
        ALL = int.MaxValue,

        // The same libraries under their other names.
        SurfaceObject = SURFACE,
        ASSEMBLY = BGR_OBJECT,
        Lib = BAR,

        // The SCC edition's libraries, outside ALL.
        GenericLibrary = 1L << 31,
        BgrCatalogue = 1L << 32,
        LibraryOrCatalogue = GenericLibrary | BgrCatalogue,
        TBAR = 1L << 33,
        TBARCABLECHANNEL = 1L << 34,
        TBARCABLECHANNELMOUNTED = 1L << 35,
        TBGR = 1L << 36,
        TELEM = 1L << 37,
        TPLAT = 1L << 38,
        TWAND = 1L << 39,
    }
}
