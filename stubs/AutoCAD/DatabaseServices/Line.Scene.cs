// Stands in for the host's line entity.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Line : Curve
    {
        private Point3d _Start;
        private Point3d _End;

        public Line()
        {
        }

        public Line(Point3d start, Point3d end)
        {
            _Start = start;
            _End = end;
        }

        protected override string DefaultDxfName => "LINE";

        public override Point3d StartPoint
        {
            get { return _Start; }
            set { _Start = value; }
        }

        public override Point3d EndPoint
        {
            get { return _End; }
            set { _End = value; }
        }

        public override bool Closed
        {
            get { return false; }
            set { }
        }

        public Vector3d Delta => _End - _Start;

        public double Length => Delta.Length;

        public double Angle => System.Math.Atan2(Delta.Y, Delta.X) < 0 ? System.Math.Atan2(Delta.Y, Delta.X) + 2 * System.Math.PI : System.Math.Atan2(Delta.Y, Delta.X);

        public override Matrix3d Ecs => Matrix3d.Identity;

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            yield return _Start;
            yield return _End;
        }

        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            Write(numbers, _Start);
            Write(numbers, _End);
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            _Start = ReadPoint(numbers);
            _End = ReadPoint(numbers);
        }

        public override void TransformBy(Matrix3d transform)
        {
            _Start = _Start.TransformBy(transform);
            _End = _End.TransformBy(transform);
        }
    }
}
