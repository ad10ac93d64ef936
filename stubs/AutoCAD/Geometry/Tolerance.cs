// Stands in for the host's geometry tolerance.
namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint)
        {
            EqualVector = equalVector;
            EqualPoint = equalPoint;
        }

        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);

        public double EqualVector { get; }
        public double EqualPoint { get; }
    }
}
