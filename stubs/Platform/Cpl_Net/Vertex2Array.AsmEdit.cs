// Stands in for the platform's list of outlines: the box around them.
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class Vertex2Array
    {
        /// <summary>The corners of the box around all outline points; false when there are none.</summary>
        public bool extents(ref Point3d min, ref Point3d max)
        {
            List<Point3d> points = _Loops.SelectMany(l => l.Polygon()).ToList();
            if (points.Count == 0)
            {
                return false;
            }
            min = new Point3d(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z));
            max = new Point3d(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
            return true;
        }
    }
}
