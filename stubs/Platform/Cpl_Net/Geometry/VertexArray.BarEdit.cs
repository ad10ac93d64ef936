// Stands in for the platform's outline: a chain of segments.
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class VertexArray
    {
        private readonly List<Vertex> _Vertices = new List<Vertex>();

        public VertexArray()
        {
        }

        public VertexArray(Vertex v)
        {
            _Vertices.Add(v);
        }

        public VertexArray(VertexArray other)
        {
            _Vertices.AddRange(other._Vertices.Select(v => new Vertex(v)));
        }

        public int len() => _Vertices.Count;

        public Vertex getVertex(int index) => _Vertices[index];

        public VertexArray append(Vertex v)
        {
            _Vertices.Add(v);
            return this;
        }

        public VertexArray append(VertexArray other)
        {
            _Vertices.AddRange(other._Vertices.Select(v => new Vertex(v)));
            return this;
        }

        public VertexArray move(Vector3d v)
        {
            foreach (Vertex vertex in _Vertices)
            {
                vertex.p1 = vertex.p1.add(v);
                vertex.p2 = vertex.p2.add(v);
            }
            return this;
        }

        public VertexArray transformBy(Matrix3d m)
        {
            foreach (Vertex vertex in _Vertices)
            {
                vertex.transformBy(m);
            }
            return this;
        }

        /// <summary>The outline as points: each segment's start, and the midpoint of each arc.</summary>
        internal List<Point3d> Polygon()
        {
            var points = new List<Point3d>();
            foreach (Vertex v in _Vertices)
            {
                points.Add(v.p1);
                if (v.bulg != 0.0)
                {
                    points.Add(v.mid());
                }
            }
            return points;
        }

        /// <summary>The signed area of the outline's polygon (positive counterclockwise).</summary>
        internal double Area()
        {
            List<Point3d> p = Polygon();
            double a = 0;
            for (int i = 0; i < p.Count; i++)
            {
                Point3d q = p[(i + 1) % p.Count];
                a += p[i].x * q.y - q.x * p[i].y;
            }
            return a / 2;
        }

        /// <summary>Whether the point lies inside the outline's polygon (even-odd rule).</summary>
        internal bool Contains(Point3d point)
        {
            List<Point3d> p = Polygon();
            bool inside = false;
            for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
            {
                if ((p[i].y > point.y) != (p[j].y > point.y)
                    && point.x < (p[j].x - p[i].x) * (point.y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        public override string ToString() => "[" + string.Join(", ", _Vertices) + "]";
    }
}
