// Stands in for the platform's view a definition's geometry is shown from.
namespace Ath_CSharp.Data
{
    public enum GeometryView
    {
        Top = 0,
        Bottom = 1,
        Front = 2,
        Back = 3,
        Left = 4,
        Right = 5,
        Perspective = 6,
    }
}
