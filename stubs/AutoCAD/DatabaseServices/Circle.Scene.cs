// Stands in for the host's circle entity.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Circle : Curve
    {
        private Vector3d _Normal = Vector3d.ZAxis;

        public Circle()
        {
        }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            Center = center;
            _Normal = normal.GetNormal();
            Radius = radius;
        }

        protected override string DefaultDxfName => "CIRCLE";

        public Point3d Center { get; set; }

        public double Radius { get; set; }

        public double Diameter => 2 * Radius;

        public Vector3d Normal
        {
            get { return _Normal; }
            set { _Normal = value.GetNormal(); }
        }

        public override bool Closed
        {
            get { return true; }
            set { }
        }

        public override Point3d StartPoint
        {
            get { return Center + Matrix3d.PlaneToWorld(_Normal).CoordinateSystem3d.Xaxis * Radius; }
            set { }
        }

        public override Point3d EndPoint
        {
            get { return StartPoint; }
            set { }
        }

        public double Circumference => 2 * Math.PI * Radius;

        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(_Normal);

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            double ex = Radius * Math.Sqrt(Math.Max(0, 1 - _Normal.X * _Normal.X));
            double ey = Radius * Math.Sqrt(Math.Max(0, 1 - _Normal.Y * _Normal.Y));
            double ez = Radius * Math.Sqrt(Math.Max(0, 1 - _Normal.Z * _Normal.Z));
            yield return new Point3d(Center.X - ex, Center.Y - ey, Center.Z - ez);
            yield return new Point3d(Center.X + ex, Center.Y + ey, Center.Z + ez);
        }

        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            Write(numbers, Center);
            Write(numbers, _Normal);
            numbers.Add(Radius);
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            Center = ReadPoint(numbers);
            _Normal = ReadVector(numbers);
            Radius = numbers.Dequeue();
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d inPlane = _Normal.GetPerpendicularVector().GetNormal();
            // The new radius is one in-plane unit vector's length after the transform, so a
            // non-uniform scale is taken without complaint in this stub, unlike AutoCAD, which
            // throws eCannotScaleNonUniformly for a circle.
            Radius = Radius * inPlane.TransformBy(transform).Length;
            Center = Center.TransformBy(transform);
            _Normal = _Normal.TransformBy(transform).GetNormal();
        }
    }
}
