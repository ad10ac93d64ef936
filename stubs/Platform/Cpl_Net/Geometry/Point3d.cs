// Stands in for the platform's 3D point (a class: it may be null).
using System;

namespace Cpl_Net
{
    public partial class Point3d
    {
        public double x;
        public double y;
        public double z;

        public Point3d()
        {
        }

        public Point3d(double x, double y)
            : this(x, y, 0.0)
        {
        }

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Point3d(Point3d p)
            : this(p.x, p.y, p.z)
        {
        }

        public static Point3d kOrigin => new Point3d(0, 0, 0);

        public Vector3d asVector() => new Vector3d(x, y, z);

        public Point3d add(Vector3d v) => new Point3d(x + v.x, y + v.y, z + v.z);

        public Vector3d subtract(Point3d p) => new Vector3d(x - p.x, y - p.y, z - p.z);

        public Point3d subtract(Vector3d v) => new Point3d(x - v.x, y - v.y, z - v.z);

        public double distanceTo(Point3d p) => subtract(p).length();

        /// <summary>Transforms this point in place and returns it.</summary>
        public Point3d transformBy(Matrix3d m)
        {
            double[] r = m.Apply(x, y, z, 1.0);
            x = r[0];
            y = r[1];
            z = r[2];
            return this;
        }

        public Point3d scale(double f)
        {
            x *= f;
            y *= f;
            z *= f;
            return this;
        }

        public bool isEqualTo(Point3d p) => p != null && distanceTo(p) <= 1e-10;

        public override string ToString() => FormattableString.Invariant($"({x},{y},{z})");
    }
}
