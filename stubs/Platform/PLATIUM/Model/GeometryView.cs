// Stands in for the platform's geometry views.
namespace PLATIUM.Model.Data.Objects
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
