// Stands in for the host's cylindrical surface.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Cylinder : Surface
    {
        public Cylinder(double radius, Point3d origin, Vector3d axisOfSymmetry, Vector3d referenceAxis, bool isOuterNormal)
        {
            Radius = radius;
            Origin = origin;
            AxisOfSymmetry = axisOfSymmetry.GetNormal();
            ReferenceAxis = referenceAxis.GetNormal();
            IsOuterNormal = isOuterNormal;
        }

        public double Radius { get; }
        public Point3d Origin { get; }
        public Vector3d AxisOfSymmetry { get; }
        /// <summary>The direction from the axis towards the face; the exporters judge a loop's turning about it.</summary>
        public Vector3d ReferenceAxis { get; }
        public bool IsOuterNormal { get; }
    }
}
