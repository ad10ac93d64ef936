// Stands in for the host's list of points.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Point3dCollection : IEnumerable
    {
        private readonly List<Point3d> _Points = new List<Point3d>();

        public Point3dCollection()
        {
        }

        public Point3dCollection(Point3d[] points)
        {
            _Points.AddRange(points);
        }

        public int Count => _Points.Count;

        public Point3d this[int index] => _Points[index];

        public int Add(Point3d point)
        {
            _Points.Add(point);
            return _Points.Count - 1;
        }

        public IEnumerator GetEnumerator() => _Points.GetEnumerator();
    }
}
