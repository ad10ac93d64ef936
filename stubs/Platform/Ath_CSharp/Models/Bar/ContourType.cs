// Stands in for the platform's kinds of a part's cut or simplified contour.
namespace Ath_CSharp.Models.Bar
{
    public enum ContourType
    {
        Contour = 0,
        DefaultBlock = 1,
        Manual = 2,
        Lav = 3,
        BlockRemoval = 4,
        StubRemoval = 5,
    }
}
