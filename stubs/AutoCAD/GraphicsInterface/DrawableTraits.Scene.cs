// Stands in for the host's drawing attributes a drawable sets before it draws.
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class DrawableTraits
    {
        public EntityColor TrueColor { get; set; }

        public short Color { get; set; }
    }
}
