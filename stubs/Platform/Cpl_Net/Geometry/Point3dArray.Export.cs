// Stands in for the platform's growable list of points.
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class Point3dArray
    {
        private readonly List<Point3d> _Points = new List<Point3d>();

        public void append(Point3d point)
        {
            _Points.Add(point);
        }

        public int len() => _Points.Count;

        public Point3d getPt(int index) => _Points[index];

        public void setPtAt(int index, Point3d point)
        {
            _Points[index] = point;
        }
    }
}
