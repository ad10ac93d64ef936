// Stands in for the host's arc entity: counter-clockwise from the start to the end angle about the normal.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Arc : Curve
    {
        private Vector3d _Normal = Vector3d.ZAxis;

        public Arc()
        {
        }

        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle)
        {
        }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center;
            _Normal = normal.GetNormal();
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        protected override string DefaultDxfName => "ARC";

        public Point3d Center { get; set; }

        public double Radius { get; set; }

        public double StartAngle { get; set; }

        public double EndAngle { get; set; }

        public Vector3d Normal
        {
            get { return _Normal; }
            set { _Normal = value.GetNormal(); }
        }

        /// <summary>The angle swept from start to end, between 0 and 2 pi.</summary>
        public double TotalAngle
        {
            get
            {
                double a = EndAngle - StartAngle;
                while (a < 0)
                {
                    a += 2 * Math.PI;
                }
                while (a > 2 * Math.PI)
                {
                    a -= 2 * Math.PI;
                }
                return a;
            }
        }

        public double Length => Radius * TotalAngle;

        public override bool Closed
        {
            get { return false; }
            set { }
        }

        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(_Normal);

        public override Point3d StartPoint
        {
            get { return PointAtAngle(StartAngle); }
            set { }
        }

        public override Point3d EndPoint
        {
            get { return PointAtAngle(EndAngle); }
            set { }
        }

        private Point3d PointAtAngle(double angle)
        {
            CoordinateSystem3d cs = Ecs.CoordinateSystem3d;
            return Center + cs.Xaxis * (Radius * Math.Cos(angle)) + cs.Yaxis * (Radius * Math.Sin(angle));
        }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            // The extents come from 65 points sampled along the arc, so the box can fall slightly
            // short of the arc's true extremes. AutoCAD's extents reach those extremes.
            const int steps = 64;
            for (int i = 0; i <= steps; i++)
            {
                yield return PointAtAngle(StartAngle + TotalAngle * i / steps);
            }
        }

        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            Write(numbers, Center);
            Write(numbers, _Normal);
            numbers.Add(Radius);
            numbers.Add(StartAngle);
            numbers.Add(EndAngle);
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            Center = ReadPoint(numbers);
            _Normal = ReadVector(numbers);
            Radius = numbers.Dequeue();
            StartAngle = numbers.Dequeue();
            EndAngle = numbers.Dequeue();
        }

        /// <summary>Transforms centre, start and end and reads the angles back in the new plane.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            Point3d start = StartPoint.TransformBy(transform);
            Point3d end = EndPoint.TransformBy(transform);
            bool mirrored = transform.Determinant() < 0;
            Center = Center.TransformBy(transform);
            _Normal = _Normal.TransformBy(transform).GetNormal();
            if (mirrored)
            {
                Point3d swap = start;
                start = end;
                end = swap;
            }
            // Under a non-uniform scaling, the radius is taken from the start point alone and no
            // error is raised. AutoCAD refuses such a transformation for an arc with
            // eCannotScaleNonUniformly.
            Radius = start.DistanceTo(Center);
            Matrix3d toPlane = Ecs.Inverse();
            Point3d s = start.TransformBy(toPlane), e = end.TransformBy(toPlane), c = Center.TransformBy(toPlane);
            StartAngle = Math.Atan2(s.Y - c.Y, s.X - c.X);
            EndAngle = Math.Atan2(e.Y - c.Y, e.X - c.X);
        }
    }
}
