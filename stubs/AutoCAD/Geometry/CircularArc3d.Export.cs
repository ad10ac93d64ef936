// Stands in for the host's 3D circular arc: it runs counter-clockwise about its normal from the start angle to the end angle.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class CircularArc3d : Curve3d
    {
        /// <summary>A full circle: start and end point are the same, on the reference vector.</summary>
        public CircularArc3d(Point3d center, Vector3d normal, double radius)
            : this(center, normal, normal.GetPerpendicularVector(), radius, 0.0, 2 * Math.PI)
        {
        }

        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            ReferenceVector = referenceVector.GetNormal();
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }

        public Point3d StartPoint => PointAt(StartAngle);

        public Point3d EndPoint => Math.Abs(EndAngle - StartAngle - 2 * Math.PI) < 1e-12 ? StartPoint : PointAt(EndAngle);

        private Point3d PointAt(double angle)
        {
            Vector3d y = Normal.CrossProduct(ReferenceVector);
            return Center + ReferenceVector * (Radius * Math.Cos(angle)) + y * (Radius * Math.Sin(angle));
        }
    }
}
