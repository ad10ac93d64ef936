// Stands in for the platform's list of regions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    /// <summary>A list of regions.</summary>
    public partial class Vertex3Array
    {
        private readonly List<Vertex2Array> _Regions = new List<Vertex2Array>();

        public Vertex3Array()
        {
        }

        public Vertex3Array(Vertex2Array region)
        {
            _Regions.Add(region.copy());
        }

        public int len() => _Regions.Count;

        public Vertex2Array getVertex2Array(int index) => _Regions[index];

        public void append(Vertex2Array region)
        {
            _Regions.Add(region.copy());
        }

        public void transformBy(Matrix3d m)
        {
            foreach (Vertex2Array r in _Regions)
            {
                r.transformBy(m);
            }
        }
    }
}
