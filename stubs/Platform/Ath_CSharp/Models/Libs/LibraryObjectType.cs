// Stands in for the platform's kinds of library object.
namespace Ath_CSharp.Models.Libs
{
    public enum LibraryObjectType
    {
        Definition = 0,
        RASTER = 1,
        Raster = 1,
    }
}
