// Stands in for the platform's kinds of library.
namespace Ath_CSharp.Models.Libs
{
    public enum LibraryType
    {
        Lib = 0,
        ASSEMBLY = 1,
    }
}
