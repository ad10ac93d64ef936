// Stands in for the platform's transformation matrix: the members the bar editors use.
namespace Cpl_Net
{
    public partial class Matrix3d
    {
        /// <summary>The system with the given origin and axes, as a new matrix.</summary>
        public static Matrix3d CreateCoordinateSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            return new Matrix3d().setCoordSystem(origin, xAxis, yAxis, zAxis);
        }

        /// <summary>Replaces the translation part.</summary>
        public Matrix3d setTranslation(Vector3d v)
        {
            this[0, 3] = v.x;
            this[1, 3] = v.y;
            this[2, 3] = v.z;
            return this;
        }

        /// <summary>Scale per axis, then rotate about Z, then move.</summary>
        public Matrix3d setToSRM(Point3d scale, double rotation, Vector3d move)
        {
            var s = new Matrix3d();
            s[0, 0] = scale.x;
            s[1, 1] = scale.y;
            s[2, 2] = scale.z;
            Matrix3d r = new Matrix3d().setToTranslation(move).multiply(new Matrix3d().setToRotation(rotation)).multiply(s);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    this[i, j] = r[i, j];
                }
            }
            return this;
        }
    }
}
