// Stands in for the platform's length in millimetres, with an invalid value for "no length".
using System.Globalization;

namespace PLATIUM.Model.Data.Units
{
    public partial struct Millimeter
    {
        private readonly double _Value;
        private readonly bool _Valid;

        private Millimeter(double value, bool valid)
        {
            _Value = value;
            _Valid = valid;
        }

        public static Millimeter Invalid => new Millimeter(double.NaN, false);

        public bool IsValid => _Valid;

        public double Value => _Value;

        public static explicit operator Millimeter(double value) => new Millimeter(value, !double.IsNaN(value));

        public static explicit operator double(Millimeter value) => value._Value;

        public override string ToString() => _Valid ? _Value.ToString(CultureInfo.InvariantCulture) + " mm" : "invalid";
    }
}
