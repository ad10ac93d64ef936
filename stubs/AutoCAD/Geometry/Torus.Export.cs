// Stands in for the host's toroidal surface.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Torus : Surface
    {
        public Torus(double majorRadius, double minorRadius, Point3d center, Vector3d axisOfSymmetry, Vector3d referenceAxis)
        {
            MajorRadius = majorRadius;
            MinorRadius = minorRadius;
            Center = center;
            AxisOfSymmetry = axisOfSymmetry.GetNormal();
            ReferenceAxis = referenceAxis.GetNormal();
        }

        public double MajorRadius { get; }
        public double MinorRadius { get; }
        public Point3d Center { get; }
        public Vector3d AxisOfSymmetry { get; }
        public Vector3d ReferenceAxis { get; }
    }
}
