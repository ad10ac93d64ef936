// Stands in for the host's collection of a face's loops.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public partial class FaceLoopCollection : IEnumerable
    {
        private readonly List<BoundaryLoop> _Loops;

        internal FaceLoopCollection(IEnumerable<BoundaryLoop> loops)
        {
            _Loops = new List<BoundaryLoop>(loops);
        }

        public IEnumerator GetEnumerator() => _Loops.GetEnumerator();
    }
}
