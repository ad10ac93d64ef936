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
        /// Points are equal only when all three coordinates match exactly, with no tolerance, so
        /// 1.0 and 1.0000001 count as different points.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == (Pt3d)obj;
        }

        public static bool operator ==(Pt3d left, Pt3d right)
        {
            return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
        }

        public static bool operator !=(Pt3d left, Pt3d right)
        {
            return left.X != right.X || left.Y != right.Y || left.Z != right.Z;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
