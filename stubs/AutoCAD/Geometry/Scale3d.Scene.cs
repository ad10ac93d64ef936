// Stands in for the host's three scale factors.
namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public override string ToString() => System.FormattableString.Invariant($"({X},{Y},{Z})");
    }
}
