// Stands in for the platform's contour as open or closed, with filling, moving and transforming.
namespace Cpl_Net
{
    public partial class VertexArray
    {
        public bool closed { get; set; }

        public int len() => _Vertices.Count;

        public Vertex getVertex(int index) => _Vertices[index];

        /// <summary>Replaces the vertices by the points, as straight segments.</summary>
        public void fromPoints(Point3dArray points)
        {
            _Vertices.Clear();
            for (int i = 0; i < points.len(); i++)
            {
                _Vertices.Add(new Vertex(new Point3d(points.getPt(i))));
            }
        }

        public void move(Vector3d offset)
        {
            for (int i = 0; i < _Vertices.Count; i++)
            {
                _Vertices[i] = new Vertex(_Vertices[i].Point.add(offset), _Vertices[i].Bulge);
            }
        }

        public void transformBy(Matrix3d matrix)
        {
            for (int i = 0; i < _Vertices.Count; i++)
            {
                _Vertices[i] = new Vertex(_Vertices[i].Point.transformBy(matrix), _Vertices[i].Bulge);
            }
        }
    }
}
