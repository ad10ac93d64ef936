// Stands in for the host's 3D NURBS curve: degree, control points and knot vector.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class NurbCurve3d : Curve3d
    {
        private readonly Point3dCollection _ControlPoints;
        private readonly KnotCollection _Knots;

        public NurbCurve3d(int degree, KnotCollection knots, Point3dCollection controlPoints)
        {
            Degree = degree;
            _Knots = knots;
            _ControlPoints = controlPoints;
        }

        public int Degree { get; }

        public int NumberOfControlPoints => _ControlPoints.Count;

        public Point3d ControlPointAt(int index) => _ControlPoints[index];

        /// <summary>
        /// In this stub the definition data carries only the degree, control points and knots;
        /// AutoCAD's also carries the weights and the rational and periodic flags.
        /// </summary>
        public NurbCurve3dData DefinitionData => new NurbCurve3dData(Degree, _ControlPoints, _Knots);
    }
}
