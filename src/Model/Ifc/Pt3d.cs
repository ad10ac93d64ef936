namespace RalvoNor.Model.Ifc
{
    /// <summary>
    /// Это временный класс, используем для оптимизации числа точек в IFC
    /// </summary>
    internal class Pt3d
    {

        public Pt3d(double x, double y, double z)
        {

            X = x;
            Y = y;
            Z = z;

        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }



        /// <summary>
        /// Points are equal when they lie within 1e-8 of each other (as the STEP export takes its
        /// points), so a point computed twice in two ways is one point.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == (Pt3d)obj;
        }

        public static bool operator ==(Pt3d left, Pt3d right)
        {
            return System.Math.Sqrt((left.X - right.X) * (left.X - right.X) + (left.Y - right.Y) * (left.Y - right.Y) + (left.Z - right.Z) * (left.Z - right.Z)) <= 1e-8;
        }

        public static bool operator !=(Pt3d left, Pt3d right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
