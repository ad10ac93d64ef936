// Stands in for the platform's side a planar angle opens to.
namespace Ath_CSharp.Models.Bar
{
    public enum PlanarAngleSide
    {
        CENTER = 0,
        RIGHT = 1,
        LEFT = 2,
    }
}
