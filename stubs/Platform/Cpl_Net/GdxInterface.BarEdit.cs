// Stands in for the platform's display list of a preview image: the lines it draws.
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class GdxInterface
    {
        /// <summary>The outlines of the image.</summary>
        public List<VertexArray> Outlines { get; } = new List<VertexArray>();
    }
}
