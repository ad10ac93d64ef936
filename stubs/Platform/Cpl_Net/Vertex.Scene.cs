// Stands in for the platform's vertex of a straight segment, and its point by the short name.
namespace Cpl_Net
{
    public partial class Vertex
    {
        public Vertex(Point3d point) : this(point, null)
        {
        }

        public Point3d p1 => Point;
    }
}
