// Stands in for the platform's mesh: vertices and the faces over them.
using System.Collections.Generic;
using PLATIUM.NetMath;

namespace PLATIUM.GeometryModel.Geometry
{
    public partial class Mesh
    {
        public IList<Point3D> Vertices { get; } = new List<Point3D>();

        public IList<Face> Faces { get; } = new List<Face>();
    }
}
