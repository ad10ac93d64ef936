// Stands in for the host's ways a transient graphic is drawn.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode
    {
        DirectShortTerm = 0,
        Main = 1,
        Sprite = 2,
        DirectTopmost = 3,
        Highlight = 4,
        Contrast = 5,
    }
}
