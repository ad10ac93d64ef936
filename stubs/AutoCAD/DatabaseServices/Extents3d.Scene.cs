// Stands in for the host's bounding box; a new box is zero at both corners, so adding to it takes in the origin.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct Extents3d
    {
        private Point3d _Min;
        private Point3d _Max;

        public Extents3d(Point3d min, Point3d max)
        {
            _Min = new Point3d(System.Math.Min(min.X, max.X), System.Math.Min(min.Y, max.Y), System.Math.Min(min.Z, max.Z));
            _Max = new Point3d(System.Math.Max(min.X, max.X), System.Math.Max(min.Y, max.Y), System.Math.Max(min.Z, max.Z));
        }

        public Point3d MinPoint => _Min;

        public Point3d MaxPoint => _Max;

        public void AddPoint(Point3d p)
        {
            _Min = new Point3d(System.Math.Min(_Min.X, p.X), System.Math.Min(_Min.Y, p.Y), System.Math.Min(_Min.Z, p.Z));
            _Max = new Point3d(System.Math.Max(_Max.X, p.X), System.Math.Max(_Max.Y, p.Y), System.Math.Max(_Max.Z, p.Z));
        }

        public void AddExtents(Extents3d other)
        {
            AddPoint(other._Min);
            AddPoint(other._Max);
        }

        /// <summary>Transforms the eight corners and takes the box around them.</summary>
        public void TransformBy(Matrix3d m)
        {
            Point3d a = _Min, b = _Max;
            bool first = true;
            for (int i = 0; i < 8; i++)
            {
                Point3d p = new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z).TransformBy(m);
                if (first)
                {
                    _Min = p;
                    _Max = p;
                    first = false;
                }
                else
                {
                    AddPoint(p);
                }
            }
        }

        public override string ToString() => "(" + _Min + "," + _Max + ")";
    }
}
