// Stands in for the platform's vertex: a point of a vertex list with its bulge or direction.

namespace Cpl_Net
{
    /// <summary>A point of a vertex list with its bulge or direction.</summary>
    public partial class Vertex
    {
        public Vertex(Point3d point, Point3d bulge)
        {
            p1 = new Point3d(point);
            p2 = new Point3d(bulge);
        }

        public Point3d Point => p1;
        public Point3d Bulge => p2;
    }
}
