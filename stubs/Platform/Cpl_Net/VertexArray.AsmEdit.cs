// Stands in for the platform's polygon: an ordered list of vertices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    /// <summary>A polygon: an ordered list of vertices.</summary>
    public partial class VertexArray
    {
        private readonly List<Vertex> _Vertices = new List<Vertex>();

        public VertexArray()
        {
        }

        public VertexArray(IEnumerable<Point3d> points)
        {
            foreach (Point3d p in points)
            {
                _Vertices.Add(new Vertex(new Point3d(p)));
            }
        }

        public int len() => _Vertices.Count;

        public Vertex getVertex(int index) => _Vertices[index];

        public void append(Point3d point)
        {
            _Vertices.Add(new Vertex(new Point3d(point)));
        }

        public VertexArray copy() => new VertexArray(_Vertices.Select(v => v.p1));

        public void transformBy(Matrix3d m)
        {
            foreach (Vertex v in _Vertices)
            {
                v.p1.transformBy(m);
            }
        }

        public void move(Vector3d v)
        {
            transformBy(new Matrix3d().setToTranslation(v));
        }

        public bool isClosed() => _Vertices.Count > 2;

        internal IEnumerable<Point3d> Points => _Vertices.Select(v => v.p1);
    }
}
