// Stands in for the host's definition data of a NURBS curve.
namespace Autodesk.AutoCAD.Geometry
{
    public partial struct NurbCurve3dData
    {
        public NurbCurve3dData(int degree, Point3dCollection controlPoints, KnotCollection knots)
        {
            Degree = degree;
            ControlPoints = controlPoints;
            Knots = knots;
        }

        public int Degree { get; }
        public Point3dCollection ControlPoints { get; }
        public KnotCollection Knots { get; }
    }
}
