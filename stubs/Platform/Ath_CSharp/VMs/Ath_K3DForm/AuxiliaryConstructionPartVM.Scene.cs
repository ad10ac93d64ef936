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
        /// The closed outline as segments: along the baseline, across by the width to the side chosen (rising by
        /// width times the slope's tangent), back along the offset line and across to the start. Null without a baseline.
        /// </summary>
        public VertexArray GetGeometry()
        {
            if (Baseline == null || Baseline.len() < 1)
            {
                return null;
            }
            var points = new System.Collections.Generic.List<Point3d>();
            for (int i = 0; i < Baseline.len(); i++)
            {
                points.Add(Baseline.getVertex(i).p1);
            }
            points.Add(Baseline.getVertex(Baseline.len() - 1).p2);
            int n = points.Count;
            double sign = Side == Orientation.Left ? -1.0 : 1.0;
            Vector3d rise = Vector3d.kZAxis.scale(Width * Math.Tan(Slope.Value));
            var outline = new System.Collections.Generic.List<Point3d>(points);
            for (int i = n - 1; i >= 0; i--)
            {
                Point3d a = points[i < n - 1 ? i : i - 1];
                Point3d b = points[i < n - 1 ? i + 1 : i];
                Vector3d normal = b.subtract(a).multiply(Vector3d.kZAxis).normalize();
                outline.Add(points[i].add(normal.scale(sign * Width)).add(rise));
            }
            var geometry = new VertexArray();
            for (int i = 0; i < outline.Count; i++)
            {
                geometry.append(new Vertex(outline[i], outline[(i + 1) % outline.Count]));
            }
            return geometry;
        }
    }
}
