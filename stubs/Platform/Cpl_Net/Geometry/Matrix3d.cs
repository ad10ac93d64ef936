// Stands in for the platform's 4x4 transformation matrix (a class; setters change it and return it).
using System;

namespace Cpl_Net
{
    public partial class Matrix3d
    {
        private double[] _M = Identity();

        public Matrix3d()
        {
        }

        public Matrix3d(Matrix3d m)
        {
            _M = (double[])m._M.Clone();
        }

        public static Matrix3d kIdentity => new Matrix3d();

        public double this[int row, int column]
        {
            get { return _M[row * 4 + column]; }
            set { _M[row * 4 + column] = value; }
        }

        private static double[] Identity() => new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal double[] Apply(double px, double py, double pz, double w)
        {
            double[] m = _M;
            return new[]
            {
                m[0] * px + m[1] * py + m[2] * pz + m[3] * w,
                m[4] * px + m[5] * py + m[6] * pz + m[7] * w,
                m[8] * px + m[9] * py + m[10] * pz + m[11] * w,
            };
        }

        public Matrix3d setToIdentity()
        {
            _M = Identity();
            return this;
        }

        public Matrix3d setToTranslation(Vector3d v)
        {
            _M = Identity();
            _M[3] = v.x;
            _M[7] = v.y;
            _M[11] = v.z;
            return this;
        }

        public Matrix3d setToScaling(double s)
        {
            return setToScaling(s, Point3d.kOrigin);
        }

        public Matrix3d setToScaling(double s, Point3d center)
        {
            _M = new double[] { s, 0, 0, center.x * (1 - s), 0, s, 0, center.y * (1 - s), 0, 0, s, center.z * (1 - s), 0, 0, 0, 1 };
            return this;
        }

        /// <summary>Rotation by the angle (radians, right hand) about the axis (default Z) through the center.</summary>
        public Matrix3d setToRotation(double angle, Vector3d axis = null, Point3d center = null)
        {
            Vector3d u = new Vector3d(axis ?? Vector3d.kZAxis).normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d();
            r._M = new double[]
            {
                t * u.x * u.x + c, t * u.x * u.y - s * u.z, t * u.x * u.z + s * u.y, 0,
                t * u.x * u.y + s * u.z, t * u.y * u.y + c, t * u.y * u.z - s * u.x, 0,
                t * u.x * u.z - s * u.y, t * u.y * u.z + s * u.x, t * u.z * u.z + c, 0,
                0, 0, 0, 1,
            };
            Vector3d o = center == null ? new Vector3d() : center.asVector();
            _M = new Matrix3d().setToTranslation(o).multiply(r).multiply(new Matrix3d().setToTranslation(new Vector3d(o).negate()))._M;
            return this;
        }

        /// <summary>Scale, then rotate about Z, then move.</summary>
        public Matrix3d setToSRM(double scale, double rotation, Vector3d move)
        {
            _M = new Matrix3d().setToTranslation(move).multiply(new Matrix3d().setToRotation(rotation)).multiply(new Matrix3d().setToScaling(scale))._M;
            return this;
        }

        /// <summary>The columns become the axes and the origin: from the system to the world.</summary>
        public Matrix3d setCoordSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            _M = new double[]
            {
                xAxis.x, yAxis.x, zAxis.x, origin.x,
                xAxis.y, yAxis.y, zAxis.y, origin.y,
                xAxis.z, yAxis.z, zAxis.z, origin.z,
                0, 0, 0, 1,
            };
            return this;
        }

        public void getCoordSystem(ref Point3d origin, ref Vector3d xAxis, ref Vector3d yAxis, ref Vector3d zAxis)
        {
            origin = translation().asPoint();
            xAxis = axis(0);
            yAxis = axis(1);
            zAxis = axis(2);
        }

        /// <summary>From the plane with the given normal (arbitrary-axis X direction) to the world.</summary>
        public Matrix3d setToPlaneToWorld(Vector3d normal)
        {
            Vector3d z = new Vector3d(normal).normalize();
            Vector3d x = Math.Abs(z.x) < 1.0 / 64 && Math.Abs(z.y) < 1.0 / 64 ? Vector3d.kYAxis.multiply(z).normalize() : Vector3d.kZAxis.multiply(z).normalize();
            return setCoordSystem(Point3d.kOrigin, x, z.multiply(x), z);
        }

        public Matrix3d setToWorldToPlane(Vector3d normal)
        {
            _M = new Matrix3d().setToPlaneToWorld(normal).inverse()._M;
            return this;
        }

        /// <summary>The column of the axis (0 = X, 1 = Y, 2 = Z).</summary>
        public Vector3d axis(int index) => new Vector3d(_M[index], _M[4 + index], _M[8 + index]);

        public Vector3d translation() => new Vector3d(_M[3], _M[7], _M[11]);

        /// <summary>This matrix times the other, as a new matrix (the other applies first).</summary>
        public Matrix3d multiply(Matrix3d other)
        {
            var r = new Matrix3d();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        s += _M[i * 4 + k] * other._M[k * 4 + j];
                    }
                    r._M[i * 4 + j] = s;
                }
            }
            return r;
        }

        /// <summary>The inverse of this affine matrix, as a new matrix (the host's geometry computes it).</summary>
        public Matrix3d inverse()
        {
            return new Matrix3d { _M = new Autodesk.AutoCAD.Geometry.Matrix3d(_M).Inverse().ToArray() };
        }

        public bool isEqualTo(Matrix3d other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (Math.Abs(_M[i] - other._M[i]) > 1e-10)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
