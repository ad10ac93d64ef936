// Stands in for the host's loop of a face: its edges in the order they are walked.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public partial class BoundaryLoop
    {
        private readonly List<Edge> _Edges;

        public BoundaryLoop(LoopType loopType, params Edge[] edges)
        {
            LoopType = loopType;
            _Edges = new List<Edge>(edges);
        }

        public LoopType LoopType { get; }

        public IEnumerable<Edge> Edges => _Edges;
    }
}
