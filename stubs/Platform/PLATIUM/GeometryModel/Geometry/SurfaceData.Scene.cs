// Stands in for the platform's surface model read from a file: its meshes.
using System.Collections.Generic;

namespace PLATIUM.GeometryModel.Geometry
{
    public partial class SurfaceData
    {
        public IList<Mesh> Meshes { get; } = new List<Mesh>();

        public bool Empty => Meshes.Count == 0;
    }
}
