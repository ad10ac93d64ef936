// Stands in for the platform's set of regions, each an outer outline with its holes.
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class Vertex3Array
    {
        private readonly List<Vertex2Array> _Regions = new List<Vertex2Array>();

        public Vertex3Array()
        {
        }

        public Vertex3Array(Vertex2Array region)
        {
            _Regions.Add(new Vertex2Array(region));
        }

        public Vertex3Array(Vertex3Array other)
        {
            _Regions.AddRange(other._Regions.Select(r => new Vertex2Array(r)));
        }

        public int len() => _Regions.Count;

        public Vertex2Array getVertex2Array(int index) => _Regions[index];

        public Vertex3Array append(Vertex2Array region)
        {
            _Regions.Add(new Vertex2Array(region));
            return this;
        }

        public Vertex3Array move(Vector3d v)
        {
            _Regions.ForEach(r => r.move(v));
            return this;
        }

        public Vertex3Array transformBy(Matrix3d m)
        {
            _Regions.ForEach(r => r.transformBy(m));
            return this;
        }

        public override string ToString() => "<" + string.Join(" | ", _Regions) + ">";
    }
}
