// Stands in for the host's visual style of a view.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class VisualStyle
    {
        public VisualStyle(VisualStyleType type)
        {
            Type = type;
        }

        public VisualStyleType Type { get; }
    }
}
