// Stands in for the host's 3D vector.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3d(double[] xyz) : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0.0)
        {
        }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double LengthSqrd => X * X + Y * Y + Z * Z;

        public Vector3d GetNormal()
        {
            double l = Length;
            return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l);
        }

        /// <summary>
        /// The tolerance argument is ignored in this stub, so this gives the same result as
        /// GetNormal(); the host uses the tolerance to decide whether the vector counts as zero
        /// length.
        /// </summary>
        public Vector3d GetNormal(Tolerance tol) => GetNormal();

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);

        public Vector3d MultiplyBy(double f) => new Vector3d(X * f, Y * f, Z * f);

        public Vector3d DivideBy(double f) => new Vector3d(X / f, Y / f, Z / f);

        public Vector3d Add(Vector3d v) => this + v;

        public Vector3d Subtract(Vector3d v) => this - v;

        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);

        public Point3d GetAsPoint() => new Point3d(X, Y, Z);

        /// <summary>The angle to the other vector, 0 to pi.</summary>
        public double GetAngleTo(Vector3d v)
        {
            double d = Length * v.Length;
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d)));
        }

        /// <summary>The angle to the other vector about the reference axis, 0 to 2 pi.</summary>
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            double angle = GetAngleTo(v);
            return CrossProduct(v).DotProduct(reference) < 0 ? 2 * Math.PI - angle : angle;
        }

        public Vector3d RotateBy(double angle, Vector3d axis) => Matrix3d.Rotation(angle, axis, Point3d.Origin).Apply(this);

        public Vector3d GetPerpendicularVector() => Math.Abs(X) < 0.015625 && Math.Abs(Y) < 0.015625 ? YAxis.CrossProduct(this) : ZAxis.CrossProduct(this);

        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;

        public bool IsZeroLength(Tolerance tol) => Length <= tol.EqualVector;

        public bool IsEqualTo(Vector3d v) => IsEqualTo(v, Tolerance.Global);

        public bool IsEqualTo(Vector3d v, Tolerance tol) => (this - v).Length <= tol.EqualVector;

        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);

        public bool IsParallelTo(Vector3d v, Tolerance tol) => GetNormal().CrossProduct(v.GetNormal()).Length <= Math.Max(tol.EqualVector, 1e-10);

        public bool IsCodirectionalTo(Vector3d v) => IsParallelTo(v) && DotProduct(v) > 0;

        public bool IsCodirectionalTo(Vector3d v, Tolerance tol) => IsParallelTo(v, tol) && DotProduct(v) > 0;

        public bool IsPerpendicularTo(Vector3d v) => IsPerpendicularTo(v, Tolerance.Global);

        public bool IsPerpendicularTo(Vector3d v, Tolerance tol) => Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= Math.Max(tol.EqualVector, 1e-10);

        public double[] ToArray() => new[] { X, Y, Z };

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);

        public static Vector3d operator *(Vector3d a, double f) => a.MultiplyBy(f);

        public static Vector3d operator *(double f, Vector3d a) => a.MultiplyBy(f);

        public static Vector3d operator /(Vector3d a, double f) => a.DivideBy(f);

        public static Vector3d operator *(Matrix3d m, Vector3d v) => m.Apply(v);

        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);

        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);

        public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);

        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }
}
