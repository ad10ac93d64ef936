// Stands in for the platform's contour vertex: its point and the bulge of the segment that starts there.
namespace Cpl_Net
{
    public partial class Vertex
    {
        public Vertex(Point3d point, double bulge = 0.0)
        {
            p1 = point;
            this.bulge = bulge;
        }

        public Point3d p1;

        public double bulge;
    }
}
