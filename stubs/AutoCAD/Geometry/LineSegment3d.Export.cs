// Stands in for the host's bounded 3D line.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class LineSegment3d : Curve3d
    {
        public LineSegment3d(Point3d startPoint, Point3d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
    }
}
