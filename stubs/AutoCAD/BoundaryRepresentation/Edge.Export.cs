// Stands in for the host's topological edge of a solid: one curve, shared by the loops that run along it.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public partial class Edge
    {
        private readonly Curve3d _Curve;

        public Edge(Curve3d curve)
        {
            _Curve = curve;
        }

        /// <summary>The edge's curve as the host hands it out: wrapped around the native curve.</summary>
        public Curve3d Curve => _Curve is ExternalCurve3d ? _Curve : new ExternalCurve3d(_Curve);
    }
}
