// Stands in for the host's drawing context: it keeps what was drawn into it.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class WorldDraw
    {
        public IList<Drawable> Drawn { get; } = new List<Drawable>();
    }
}
