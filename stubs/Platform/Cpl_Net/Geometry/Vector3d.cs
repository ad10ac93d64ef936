// Stands in for the platform's 3D vector (a class: it may be null).
using System;

namespace Cpl_Net
{
    public partial class Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d()
        {
        }

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3d(Vector3d v)
            : this(v.x, v.y, v.z)
        {
        }

        public static Vector3d kXAxis => new Vector3d(1, 0, 0);
        public static Vector3d kYAxis => new Vector3d(0, 1, 0);
        public static Vector3d kZAxis => new Vector3d(0, 0, 1);

        public Point3d asPoint() => new Point3d(x, y, z);

        public double length() => Math.Sqrt(x * x + y * y + z * z);

        public double dotProduct(Vector3d v) => x * v.x + y * v.y + z * v.z;

        /// <summary>The cross product, as a new vector.</summary>
        public Vector3d multiply(Vector3d v) => new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);

        public Vector3d crossProduct(Vector3d v) => multiply(v);

        public Vector3d add(Vector3d v) => new Vector3d(x + v.x, y + v.y, z + v.z);

        public Vector3d subtract(Vector3d v) => new Vector3d(x - v.x, y - v.y, z - v.z);

        /// <summary>Makes this vector unit length (a zero vector stays) and returns it.</summary>
        public Vector3d normalize()
        {
            double l = length();
            if (l > 0)
            {
                x /= l;
                y /= l;
                z /= l;
            }
            return this;
        }

        public Vector3d scale(double f)
        {
            x *= f;
            y *= f;
            z *= f;
            return this;
        }

        public Vector3d negate() => scale(-1.0);

        /// <summary>Transforms this vector in place (no translation) and returns it.</summary>
        public Vector3d transformBy(Matrix3d m)
        {
            double[] r = m.Apply(x, y, z, 0.0);
            x = r[0];
            y = r[1];
            z = r[2];
            return this;
        }

        public bool isZeroLength() => length() <= 1e-12;

        public override string ToString() => FormattableString.Invariant($"({x},{y},{z})");
    }
}
