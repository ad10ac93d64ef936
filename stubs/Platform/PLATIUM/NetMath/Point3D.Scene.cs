// Stands in for the platform's mathematical 3D point.
namespace PLATIUM.NetMath
{
    public partial struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }
}
