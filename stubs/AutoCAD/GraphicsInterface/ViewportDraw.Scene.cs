// Stands in for the host's per-viewport drawing context: it keeps what was drawn into it.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class ViewportDraw
    {
        public IList<Drawable> Drawn { get; } = new List<Drawable>();
    }
}
