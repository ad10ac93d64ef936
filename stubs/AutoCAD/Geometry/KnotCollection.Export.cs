// Stands in for the host's knot vector of a spline.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class KnotCollection : IEnumerable
    {
        private readonly List<double> _Knots = new List<double>();

        public int Count => _Knots.Count;

        public double this[int index] => _Knots[index];

        public int Add(double knot)
        {
            _Knots.Add(knot);
            return _Knots.Count - 1;
        }

        public IEnumerator GetEnumerator() => _Knots.GetEnumerator();
    }
}
