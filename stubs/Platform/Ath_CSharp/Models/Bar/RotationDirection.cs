// Stands in for the platform's turning sense of a planar-angle part (its value signs the sample arc).
namespace Ath_CSharp.Models.Bar
{
    public enum RotationDirection
    {
        None = 0,
        Counterclockwise = 1,
        Clockwise = -1,
        Both = 2,
    }
}
