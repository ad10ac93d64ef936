// Stands in for the host's 3D point.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0.0)
        {
        }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;

        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);

        public double DistanceTo(Point3d p) => (this - p).Length;

        public Point3d Add(Vector3d v) => this + v;

        public Point3d Subtract(Vector3d v) => this - v;

        public Point3d MultiplyBy(double f) => new Point3d(X * f, Y * f, Z * f);

        public Point3d DivideBy(double f) => new Point3d(X / f, Y / f, Z / f);

        public Point3d TransformBy(Matrix3d m) => m.Apply(this);

        public Vector3d GetVectorTo(Point3d p) => p - this;

        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);

        public bool IsEqualTo(Point3d p, Tolerance tol) => DistanceTo(p) <= tol.EqualPoint;

        public double[] ToArray() => new[] { X, Y, Z };

        public Point2d Convert2d() => new Point2d(X, Y);

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator *(Matrix3d m, Point3d p) => m.Apply(p);

        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);

        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public bool Equals(Point3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Point3d p && Equals(p);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);

        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }

    public partial struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Point2d Origin => new Point2d(0, 0);

        public double X { get; }
        public double Y { get; }

        public double GetDistanceTo(Point2d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));

        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p.X - X, p.Y - Y);

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);

        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);

        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

        public bool Equals(Point2d other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Point2d p && Equals(p);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31);

        public override string ToString() => FormattableString.Invariant($"({X},{Y})");
    }

    public partial struct Vector2d
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle => Math.Atan2(Y, X) < 0 ? Math.Atan2(Y, X) + 2 * Math.PI : Math.Atan2(Y, X);
    }
}
