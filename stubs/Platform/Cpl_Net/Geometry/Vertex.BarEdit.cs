// Stands in for the platform's outline segment: a line or, with a bulge (tan of a quarter of the angle), an arc.
using System;

namespace Cpl_Net
{
    public partial class Vertex
    {
        public Point3d p1;
        public Point3d p2;
        public double bulg;

        public Vertex()
        {
            p1 = new Point3d();
            p2 = new Point3d();
        }

        public Vertex(Point3d p1, Point3d p2)
            : this(p1, p2, 0.0)
        {
        }

        public Vertex(Point3d p1, Point3d p2, double bulg)
        {
            this.p1 = new Point3d(p1);
            this.p2 = new Point3d(p2);
            this.bulg = bulg;
        }

        public Vertex(Vertex v)
            : this(v.p1, v.p2, v.bulg)
        {
        }

        /// <summary>The arc's radius; NaN for a straight segment.</summary>
        public double radius()
        {
            if (bulg == 0.0)
            {
                return double.NaN;
            }
            double chord = p1.distanceTo(p2);
            return chord * (1 + bulg * bulg) / (4 * Math.Abs(bulg));
        }

        /// <summary>The arc's centre (the chord's midpoint for a straight segment).</summary>
        public Point3d center()
        {
            var m = new Point3d((p1.x + p2.x) / 2, (p1.y + p2.y) / 2, (p1.z + p2.z) / 2);
            if (bulg == 0.0)
            {
                return m;
            }
            // From the chord midpoint along the chord's left normal by (1 - b²) / (4 b) times the chord.
            double dx = p2.x - p1.x, dy = p2.y - p1.y;
            double f = (1 - bulg * bulg) / (4 * bulg);
            return new Point3d(m.x - dy * f, m.y + dx * f, m.z);
        }

        /// <summary>The point halfway along the segment (on the arc for a bulge).</summary>
        public Point3d mid()
        {
            var m = new Point3d((p1.x + p2.x) / 2, (p1.y + p2.y) / 2, (p1.z + p2.z) / 2);
            if (bulg == 0.0)
            {
                return m;
            }
            // The sagitta is b / 2 of the chord, to the right of the chord for a positive bulge.
            double dx = p2.x - p1.x, dy = p2.y - p1.y;
            return new Point3d(m.x + dy * bulg / 2, m.y - dx * bulg / 2, m.z);
        }

        public double length()
        {
            double chord = p1.distanceTo(p2);
            if (bulg == 0.0)
            {
                return chord;
            }
            return 4 * Math.Atan(Math.Abs(bulg)) * radius();
        }

        /// <summary>Transforms both ends in place; a mirroring matrix turns the arc's sense.</summary>
        public Vertex transformBy(Matrix3d m)
        {
            p1.transformBy(m);
            p2.transformBy(m);
            Vector3d x = m.axis(0), y = m.axis(1);
            if (x.x * y.y - x.y * y.x < 0)
            {
                bulg = -bulg;
            }
            return this;
        }

        public override string ToString() => p1 + "-" + p2 + (bulg != 0.0 ? "~" + bulg : string.Empty);
    }
}
