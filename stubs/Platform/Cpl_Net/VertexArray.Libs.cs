// Stands in for the platform's vertex list.

namespace Cpl_Net
{
    public partial class VertexArray
    {
        private readonly System.Collections.Generic.List<Vertex> _Vertices = new System.Collections.Generic.List<Vertex>();

        public System.Collections.Generic.IReadOnlyList<Vertex> Vertices => _Vertices;

        public VertexArray append(Vertex vertex)
        {
            _Vertices.Add(vertex);
            return this;
        }
    }
}
