// Stands in for the host's 3D elliptical arc: it runs from the major axis towards the minor axis.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class EllipticalArc3d : Curve3d
    {
        public EllipticalArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius, double startAngle, double endAngle)
        {
            Center = center;
            MajorAxis = majorAxis.GetNormal();
            MinorAxis = minorAxis.GetNormal();
            MajorRadius = majorRadius;
            MinorRadius = minorRadius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3d Center { get; }
        public Vector3d MajorAxis { get; }
        public Vector3d MinorAxis { get; }
        public double MajorRadius { get; }
        public double MinorRadius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }

        public Vector3d Normal => MajorAxis.CrossProduct(MinorAxis).GetNormal();

        public Point3d StartPoint => PointAt(StartAngle);

        public Point3d EndPoint => Math.Abs(EndAngle - StartAngle - 2 * Math.PI) < 1e-12 ? StartPoint : PointAt(EndAngle);

        private Point3d PointAt(double angle)
        {
            return Center + MajorAxis * (MajorRadius * Math.Cos(angle)) + MinorAxis * (MinorRadius * Math.Sin(angle));
        }
    }
}
