// Stands in for the host's visual styles.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum VisualStyleType
    {
        Flat = 0,
        Wireframe2D = 4,
        Wireframe3D = 3,
        Hidden = 5,
        Realistic = 7,
    }
}
