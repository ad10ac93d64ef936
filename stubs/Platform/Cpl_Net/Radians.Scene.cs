// Stands in for the platform's angle in radians.
namespace Cpl_Net
{
    public partial class Radians
    {
        public Radians(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
