// Stands in for the host's 4x4 transformation matrix.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Matrix3d : IEquatable<Matrix3d>
    {
        private readonly double[] _M;

        public Matrix3d(double[] data)
        {
            _M = (double[])data.Clone();
        }

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        private double[] M => _M ?? Identity._M;

        public double this[int row, int column] => M[row * 4 + column];

        public double ElementAt(int row, int column) => this[row, column];

        public double[] ToArray() => (double[])M.Clone();

        public Vector3d Translation => new Vector3d(this[0, 3], this[1, 3], this[2, 3]);

        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(
            new Point3d(this[0, 3], this[1, 3], this[2, 3]),
            new Vector3d(this[0, 0], this[1, 0], this[2, 0]),
            new Vector3d(this[0, 1], this[1, 1], this[2, 1]));

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double s, Point3d center) => Displacement(center.GetAsVector()) * new Matrix3d(new double[] { s, 0, 0, 0, 0, s, 0, 0, 0, 0, s, 0, 0, 0, 0, 1 }) * Displacement(-center.GetAsVector());

        /// <summary>Rotation by the angle (radians, right hand) about the axis through the center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1,
            });
            return Displacement(center.GetAsVector()) * r * Displacement(-center.GetAsVector());
        }

        /// <summary>Mirroring at the plane.</summary>
        public static Matrix3d Mirroring(Plane plane)
        {
            Vector3d n = plane.Normal.GetNormal();
            var r = new Matrix3d(new double[]
            {
                1 - 2 * n.X * n.X, -2 * n.X * n.Y, -2 * n.X * n.Z, 0,
                -2 * n.X * n.Y, 1 - 2 * n.Y * n.Y, -2 * n.Y * n.Z, 0,
                -2 * n.X * n.Z, -2 * n.Y * n.Z, 1 - 2 * n.Z * n.Z, 0,
                0, 0, 0, 1,
            });
            Vector3d o = plane.PointOnPlane.GetAsVector();
            return Displacement(o) * r * Displacement(-o);
        }

        /// <summary>Mirroring at the point.</summary>
        public static Matrix3d Mirroring(Point3d point) => Scaling(-1, point);

        /// <summary>The matrix whose columns are the axes and the origin: from the system to the world.</summary>
        public static Matrix3d CreateCoordinateSystem(Point3d origin, Vector3d x, Vector3d y, Vector3d z) => new Matrix3d(new double[]
        {
            x.X, y.X, z.X, origin.X,
            x.Y, y.Y, z.Y, origin.Y,
            x.Z, y.Z, z.Z, origin.Z,
            0, 0, 0, 1,
        });

        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromX, Vector3d fromY, Vector3d fromZ, Point3d toOrigin, Vector3d toX, Vector3d toY, Vector3d toZ)
        {
            return CreateCoordinateSystem(toOrigin, toX, toY, toZ) * CreateCoordinateSystem(fromOrigin, fromX, fromY, fromZ).Inverse();
        }

        /// <summary>From the world to the plane whose normal is given (arbitrary-axis X direction).</summary>
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();

        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();

        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            Vector3d z = normal.GetNormal();
            Vector3d x = Math.Abs(z.X) < 1.0 / 64 && Math.Abs(z.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(z).GetNormal() : Vector3d.ZAxis.CrossProduct(z).GetNormal();
            return CreateCoordinateSystem(Point3d.Origin, x, z.CrossProduct(x), z);
        }

        public static Matrix3d PlaneToWorld(Plane plane) => Displacement(plane.PointOnPlane.GetAsVector()) * PlaneToWorld(plane.Normal);

        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;

        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;

        public double Determinant()
        {
            // Only the upper-left 3x3 block is expanded, which equals the true determinant only
            // while the bottom row is 0, 0, 0, 1; AutoCAD's matrix takes the determinant of the
            // whole 4x4 matrix.
            double[] m = M;
            double a = m[0] * (m[5] * m[10] - m[6] * m[9]);
            double b = m[1] * (m[4] * m[10] - m[6] * m[8]);
            double c = m[2] * (m[4] * m[9] - m[5] * m[8]);
            return a - b + c;
        }

        /// <summary>The inverse of an affine matrix.</summary>
        public Matrix3d Inverse()
        {
            double[] m = M;
            double det = Determinant();
            if (Math.Abs(det) < 1e-300)
            {
                throw new InvalidOperationException("singular matrix");
            }
            // This stub assumes an affine matrix: it reads no bottom-row entry and always writes
            // 0, 0, 0, 1 there, unlike AutoCAD, which inverts a general 4x4 matrix.
            var r = new double[16];
            r[0] = (m[5] * m[10] - m[6] * m[9]) / det;
            r[1] = (m[2] * m[9] - m[1] * m[10]) / det;
            r[2] = (m[1] * m[6] - m[2] * m[5]) / det;
            r[4] = (m[6] * m[8] - m[4] * m[10]) / det;
            r[5] = (m[0] * m[10] - m[2] * m[8]) / det;
            r[6] = (m[2] * m[4] - m[0] * m[6]) / det;
            r[8] = (m[4] * m[9] - m[5] * m[8]) / det;
            r[9] = (m[1] * m[8] - m[0] * m[9]) / det;
            r[10] = (m[0] * m[5] - m[1] * m[4]) / det;
            r[3] = -(r[0] * m[3] + r[1] * m[7] + r[2] * m[11]);
            r[7] = -(r[4] * m[3] + r[5] * m[7] + r[6] * m[11]);
            r[11] = -(r[8] * m[3] + r[9] * m[7] + r[10] * m[11]);
            r[15] = 1;
            return new Matrix3d(r);
        }

        public bool IsEqualTo(Matrix3d other) => IsEqualTo(other, Tolerance.Global);

        public bool IsEqualTo(Matrix3d other, Tolerance tol)
        {
            for (int i = 0; i < 16; i++)
            {
                if (Math.Abs(M[i] - other.M[i]) > Math.Max(tol.EqualPoint, 1e-10))
                {
                    return false;
                }
            }
            return true;
        }

        internal Point3d Apply(Point3d p)
        {
            double[] m = M;
            return new Point3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3], m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7], m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }

        internal Vector3d Apply(Vector3d v)
        {
            double[] m = M;
            return new Vector3d(m[0] * v.X + m[1] * v.Y + m[2] * v.Z, m[4] * v.X + m[5] * v.Y + m[6] * v.Z, m[8] * v.X + m[9] * v.Y + m[10] * v.Z);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        s += a.M[i * 4 + k] * b.M[k * 4 + j];
                    }
                    r[i * 4 + j] = s;
                }
            }
            return new Matrix3d(r);
        }

        public static bool operator ==(Matrix3d a, Matrix3d b) => a.Equals(b);

        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.Equals(b);

        public bool Equals(Matrix3d other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (M[i] != other.M[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj) => obj is Matrix3d m && Equals(m);

        public override int GetHashCode() => M[3].GetHashCode() ^ M[7].GetHashCode() ^ M[0].GetHashCode();
    }

    public partial struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis);
    }

    public partial class Plane
    {
        public Plane()
            : this(Point3d.Origin, Vector3d.ZAxis)
        {
        }

        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis)
            : this(origin, uAxis.CrossProduct(vAxis))
        {
        }

        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }

        public double DistanceTo(Point3d p) => Math.Abs((p - PointOnPlane).DotProduct(Normal));

        public Point3d ClosestPointTo(Point3d p) => p - Normal * (p - PointOnPlane).DotProduct(Normal);
    }
}
