// Stands in for the platform's outline made from points: straight segments from each point to the next.
namespace Cpl_Net
{
    public partial class VertexArray
    {
        /// <summary>Replaces the segments by straight ones through the points in order.</summary>
        public void fromPoints(Point3dArray points)
        {
            _Vertices.Clear();
            for (int i = 0; i + 1 < points.len(); i++)
            {
                _Vertices.Add(new Vertex(points.getPt(i), points.getPt(i + 1)));
            }
        }
    }
}
