// Stands in for the platform's polygon vertex.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    /// <summary>One vertex of a polygon: its point (and the bulge to the next).</summary>
    public partial class Vertex
    {
        public Point3d p1;
        public double bulge;

        public Vertex(Point3d point)
        {
            p1 = point;
        }
    }
}
