// Stands in for the platform's angle types: radians, and degrees that convert to them.
using System;

namespace Cpl_Net
{
    public partial struct Radians
    {
        public Radians(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static Radians operator -(Radians a, Radians b) => new Radians(a.Value - b.Value);

        public static Radians operator +(Radians a, Radians b) => new Radians(a.Value + b.Value);

        public static Radians operator -(Radians a) => new Radians(-a.Value);

        public static Radians operator *(double f, Radians a) => new Radians(f * a.Value);

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " rad";
    }

    public partial struct Degrees
    {
        public Degrees(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static Degrees operator *(Degrees a, int f) => new Degrees(a.Value * f);

        public static implicit operator Radians(Degrees d) => new Radians(d.Value * Math.PI / 180.0);
    }
}
