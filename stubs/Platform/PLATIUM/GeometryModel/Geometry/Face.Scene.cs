// Stands in for the platform's mesh face: vertex indices and a colour with alpha.
using System.Collections.Generic;

namespace PLATIUM.GeometryModel.Geometry
{
    public partial class Face
    {
        public Face(IList<int> indices, System.Drawing.Color color)
        {
            Indices = indices;
            Color = color;
        }

        public IList<int> Indices { get; }

        public System.Drawing.Color Color { get; }
    }
}
