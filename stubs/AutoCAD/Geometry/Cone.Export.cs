// Stands in for the host's conical surface: base circle and half angle (radians).
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Cone : Surface
    {
        public Cone(double baseRadius, Point3d baseCenter, Vector3d axisOfSymmetry, Vector3d referenceAxis, double halfAngle)
        {
            BaseRadius = baseRadius;
            BaseCenter = baseCenter;
            AxisOfSymmetry = axisOfSymmetry.GetNormal();
            ReferenceAxis = referenceAxis.GetNormal();
            HalfAngle = halfAngle;
        }

        public double BaseRadius { get; }
        public Point3d BaseCenter { get; }
        public Vector3d AxisOfSymmetry { get; }
        public Vector3d ReferenceAxis { get; }
        public double HalfAngle { get; }
    }
}
