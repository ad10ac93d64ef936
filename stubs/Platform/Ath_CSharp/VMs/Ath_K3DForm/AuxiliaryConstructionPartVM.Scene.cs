// Stands in for the platform's auxiliary construction: a sloped band of the given width beside a baseline, in mm.
using System;
using Cpl_Net;

namespace Ath_CSharp.VMs.Ath_K3DForm
{
    public partial class AuxiliaryConstructionPartVM
    {
        public VertexArray Baseline { get; set; }

        public Orientation Side { get; set; } = Orientation.Right;

        public double Width { get; set; } = 1000.0;

        public Radians Slope { get; set; } = new Radians(0.0);

        /// <summary>
        /// The closed outline: the baseline, then the same points moved sideways by the width (to the side
        /// chosen) and up by width times the slope's tangent, back to the start. Null without a baseline.
        /// </summary>
        public VertexArray GetGeometry()
        {
            if (Baseline == null || Baseline.len() < 2)
            {
                return null;
            }
            int n = Baseline.len();
            var outline = new VertexArray { closed = true };
            var offsets = new Point3d[n];
            double sign = Side == Orientation.Left ? -1.0 : 1.0;
            double rise = Width * Math.Tan(Slope.Value);
            for (int i = 0; i < n; i++)
            {
                Point3d p = Baseline.getVertex(i).p1;
                Point3d a = Baseline.getVertex(i < n - 1 ? i : i - 1).p1;
                Point3d b = Baseline.getVertex(i < n - 1 ? i + 1 : i).p1;
                Vector3d normal = b.subtract(a).multiply(Vector3d.kZAxis).normalize();
                offsets[i] = p.add(normal.scale(sign * Width)).add(Vector3d.kZAxis.scale(rise));
                outline.append(new Vertex(new Point3d(p)));
            }
            for (int i = n - 1; i >= 0; i--)
            {
                outline.append(new Vertex(offsets[i]));
            }
            return outline;
        }
    }
}
