// Stands in for the platform's library sources; one source may be named two ways.
namespace Ath_CSharp.Models.Libs
{
    public enum LibSourceType
    {
        CurrentDwg = 0,
        CurrentDwgLibrary = CurrentDwg,
        Current = CurrentDwg,
        LibraryFile = 1,
        File = LibraryFile,
        Catalogue = 2,
        SccProjectFolder = 3,
        ALL = 4,
    }
}
