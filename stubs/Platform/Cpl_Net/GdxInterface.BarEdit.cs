// Stands in for the platform's display list of a preview: the outlines a bar definition's list draws.
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class GdxInterface
    {
        /// <summary>The outlines drawn: a bar definition's parts' contours; nothing for other kinds.</summary>
        public List<VertexArray> Outlines => Kind == "BAR" ? Main.BarOutlines(Data, Parameters) : new List<VertexArray>();
    }
}
