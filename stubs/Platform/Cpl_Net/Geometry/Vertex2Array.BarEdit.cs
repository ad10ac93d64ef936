// Stands in for the platform's set of outlines (for a region: the outer outline, then its holes).
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class Vertex2Array
    {
        private readonly List<VertexArray> _Loops = new List<VertexArray>();

        public Vertex2Array()
        {
        }

        public Vertex2Array(VertexArray loop)
        {
            _Loops.Add(new VertexArray(loop));
        }

        public Vertex2Array(Vertex2Array other)
        {
            _Loops.AddRange(other._Loops.Select(l => new VertexArray(l)));
        }

        public int len() => _Loops.Count;

        public VertexArray getVertexArray(int index) => _Loops[index];

        public Vertex2Array append(VertexArray loop)
        {
            _Loops.Add(new VertexArray(loop));
            return this;
        }

        public Vertex2Array append(Vertex2Array other)
        {
            _Loops.AddRange(other._Loops.Select(l => new VertexArray(l)));
            return this;
        }

        public Vertex2Array move(Vector3d v)
        {
            _Loops.ForEach(l => l.move(v));
            return this;
        }

        public Vertex2Array transformBy(Matrix3d m)
        {
            _Loops.ForEach(l => l.transformBy(m));
            return this;
        }

        public override string ToString() => "{" + string.Join("; ", _Loops) + "}";
    }
}
