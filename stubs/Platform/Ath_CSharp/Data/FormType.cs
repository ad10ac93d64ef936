// Stands in for the platform's form of a half-product's section (outline, fill, division, surface).
namespace Ath_CSharp.Data
{
    public enum FormType
    {
        Outline = 0,
        Fill = 1,
        Division = 2,
        Surface = 3,
    }
}
