// Stands in for the platform's list of contours (a region: the outline, then holes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    /// <summary>A list of contours (a region: the first the outline, the others holes).</summary>
    public partial class Vertex2Array
    {
        private readonly List<VertexArray> _Contours = new List<VertexArray>();

        public Vertex2Array()
        {
        }

        public int len() => _Contours.Count;

        public VertexArray getVertexArray(int index) => _Contours[index];

        public void append(VertexArray contour)
        {
            _Contours.Add(contour.copy());
        }

        public void append(Vertex2Array contours)
        {
            foreach (VertexArray c in contours._Contours)
            {
                append(c);
            }
        }

        public void transformBy(Matrix3d m)
        {
            foreach (VertexArray c in _Contours)
            {
                c.transformBy(m);
            }
        }

        public void move(Vector3d v)
        {
            transformBy(new Matrix3d().setToTranslation(v));
        }

        public Vertex2Array copy()
        {
            var r = new Vertex2Array();
            r.append(this);
            return r;
        }

        public Vertex2Array getTransformedCopy(Matrix3d m)
        {
            Vertex2Array r = copy();
            r.transformBy(m);
            return r;
        }

        /// <summary>The corners of the box around all points; false when there are none.</summary>
        public bool extents(ref Point3d min, ref Point3d max)
        {
            List<Point3d> points = _Contours.SelectMany(c => c.Points).ToList();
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
