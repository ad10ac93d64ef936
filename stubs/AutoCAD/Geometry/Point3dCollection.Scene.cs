// Stands in for the host's list of points.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Point3dCollection : IEnumerable<Point3d>, IDisposable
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

        public Point3d this[int index]
        {
            get { return _Points[index]; }
            set { _Points[index] = value; }
        }

        public int Add(Point3d point)
        {
            _Points.Add(point);
            return _Points.Count - 1;
        }

        public void Clear()
        {
            _Points.Clear();
        }

        public IEnumerator<Point3d> GetEnumerator() => _Points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _Points.GetEnumerator();

        public void Dispose()
        {
        }
    }
}
