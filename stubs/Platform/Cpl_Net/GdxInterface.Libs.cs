// Stands in for the platform's display list of a preview: what was drawn (kind, data, parameters), its extents and view.
using System;

namespace Cpl_Net
{
    public partial class GdxInterface
    {
        public GdxInterface(string kind, DataItem data, DataItem parameters)
        {
            Kind = kind;
            Data = data?.Clone() ?? new DataItem();
            Parameters = parameters?.Clone() ?? new DataItem();
        }

        public string Kind { get; }
        public DataItem Data { get; }
        public DataItem Parameters { get; }

        /// <summary>The extents of the vertices in the data (origin when there are none), the view and the matrices.</summary>
        public void getData(ref Point3d minPt, ref Point3d maxPt, ref Point3d viewDir, ref Point3d targetPt, ref Matrix3d mtxView, ref Matrix3d mtxViewDir)
        {
            double[] min = null;
            double[] max = null;
            Extend(Data, ref min, ref max);
            minPt = min == null ? Point3d.kOrigin : new Point3d(min[0], min[1], min[2]);
            maxPt = max == null ? Point3d.kOrigin : new Point3d(max[0], max[1], max[2]);
            targetPt = new Point3d((minPt.x + maxPt.x) / 2, (minPt.y + maxPt.y) / 2, (minPt.z + maxPt.z) / 2);
            // In this stub the view direction is always along Z and the view-direction matrix is
            // always the identity, whatever was drawn.
            viewDir = new Point3d(0, 0, 1);
            Matrix3d mtx = null;
            mtxView = Parameters.get("MTX", ref mtx) ? mtx : Matrix3d.kIdentity;
            mtxViewDir = Matrix3d.kIdentity;
        }

        private static void Extend(DataItem node, ref double[] min, ref double[] max)
        {
            if (node.Value is VertexArray vl)
            {
                for (int k = 0; k < 2 * vl.len(); k++)
                {
                    Point3d q = k % 2 == 0 ? vl.getVertex(k / 2).p1 : vl.getVertex(k / 2).p2;
                    double[] p = { q.x, q.y, q.z };
                    if (min == null)
                    {
                        min = (double[])p.Clone();
                        max = (double[])p.Clone();
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        min[i] = Math.Min(min[i], p[i]);
                        max[i] = Math.Max(max[i], p[i]);
                    }
                }
            }
            foreach (var child in node.Children)
            {
                Extend(child.Value, ref min, ref max);
            }
        }
    }

}
