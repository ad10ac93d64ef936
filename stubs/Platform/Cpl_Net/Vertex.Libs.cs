// Stands in for the platform's vertex: a point of a vertex list with its bulge or direction.

namespace Cpl_Net
{
    /// <summary>A point of a vertex list with its bulge or direction.</summary>
    public partial class Vertex
    {
        public Vertex(Point3d point, Point3d bulge)
        {
            Point = point;
            Bulge = bulge;
        }

        public Point3d Point { get; }
        public Point3d Bulge { get; }
    }
}
