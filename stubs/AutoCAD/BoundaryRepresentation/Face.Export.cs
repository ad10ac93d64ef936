// Stands in for the host's face of a solid: a base surface bounded by loops.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public partial class Face
    {
        private readonly Surface _BaseSurface;
        private readonly List<BoundaryLoop> _Loops;

        /// <param name="orientToSurface">whether the face's outward normal is against the base surface's normal (as the exporters read it)</param>
        public Face(Surface baseSurface, bool orientToSurface, params BoundaryLoop[] loops)
        {
            _BaseSurface = baseSurface;
            IsOrientToSurface = orientToSurface;
            _Loops = new List<BoundaryLoop>(loops);
        }

        public bool IsOrientToSurface { get; }

        public FaceLoopCollection Loops => new FaceLoopCollection(_Loops);

        /// <summary>The base surface bounded by this face's loops.</summary>
        public Surface Surface => new ExternalBoundedSurface(_BaseSurface);

        internal IEnumerable<BoundaryLoop> LoopList => _Loops;
    }
}
