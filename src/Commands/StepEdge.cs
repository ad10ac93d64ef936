/*
 * Holds the edges gathered for a STEP export. Each kind keeps the geometry its STEP record needs,
 * together with indices into the exporter's point list, and all kinds give their start and end
 * point through StepEdge. StepCircle can also find the point halfway along its arc. StepNurbs
 * turns its knot sequence into distinct values with multiplicities when it is built. The
 * properties have no setters, so an edge keeps what its constructor was given.
 */
namespace RalvoNor.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// An edge collected for the STEP file, with its start and end point.
    /// </summary>
    internal abstract class StepEdge
    {
        /// <summary>
        /// For a B-spline this is its first control point, not necessarily a point on the curve.
        /// </summary>
        internal abstract Point3d GetStartpoint();

        internal abstract Point3d GetEndpoint();
    }

    /// <summary>
    /// A straight edge; the indices point into the exporter's point list.
    /// </summary>
    internal class StepLine : StepEdge
    {
        /// <summary>
        /// The end points are kept as points next to the indices, so callers can compare positions
        /// without looking up the point list.
        /// </summary>
        private readonly Point3d _Start;
        private readonly Point3d _End;

        /// <summary>
        /// The indices are stored as given; nothing checks them against the points or the list.
        /// </summary>
        internal StepLine(Point3d start, Point3d end, int startIndex, int endIndex)
        {
            this._Start = start;
            this._End = end;
            this.step_line_start_index = startIndex;
            this.step_line_end_index = endIndex;
        }

        internal int step_line_start_index { get; }

        internal int step_line_end_index { get; }

        internal override Point3d GetStartpoint() => this._Start;

        internal override Point3d GetEndpoint() => this._End;
    }

    /// <summary>
    /// A circular arc or full circle.
    /// </summary>
    internal class StepCircle : StepEdge
    {
        /// <summary>
        /// Start and end may be the same point for a full circle, and GetMidpoint then goes all the
        /// way round. The reference vector is only stored here.
        /// </summary>
        internal StepCircle(Point3d start, Point3d end, Point3d center, double radius, Vector3d normal, Vector3d reference, int startIndex, int endIndex, int centerIndex)
        {
            this.step_arc_start = start;
            this.step_arc_end = end;
            this.step_arc_center = center;
            this.arc_radius = radius;
            this.step_arc_normal = normal;
            this.step_arc_reference = reference;
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
            this.CenterIndex = centerIndex;
        }

        internal Point3d step_arc_start { get; }

        internal Point3d step_arc_end { get; }

        internal Point3d step_arc_center { get; }

        internal double arc_radius { get; }

        internal Vector3d step_arc_normal { get; }

        internal Vector3d step_arc_reference { get; }

        internal int StartIndex { get; }

        internal int EndIndex { get; }

        internal int CenterIndex { get; }

        internal override Point3d GetStartpoint() => this.step_arc_start;

        internal override Point3d GetEndpoint() => this.step_arc_end;

        /// <summary>
        /// The point halfway along the arc, which runs counter-clockwise about its normal (a full
        /// circle's point opposite its start).
        /// </summary>
        internal Point3d GetMidpoint()
        {
            // Both vectors are radii from the centre, so their cross and dot products give the
            // sine and cosine of the angle between them, each scaled by the squared radius.
            Vector3d start = this.step_arc_start - this.step_arc_center;
            Vector3d end = this.step_arc_end - this.step_arc_center;
            // For a unit normal this is the signed angle from start to end about the normal, in
            // (-π, π]. Example: centre at the origin, start (r,0,0), end (0,r,0) and normal +Z
            // give atan2(r², 0) = π/2.
            double sweep = System.Math.Atan2(start.CrossProduct(end).DotProduct(this.step_arc_normal), start.DotProduct(end));
            // A zero or negative angle means the arc runs more than half way round, or is a full
            // circle. Adding 2π gives the counter-clockwise sweep. Example: end at (0,-r,0) gives
            // -π/2, which becomes 3π/2.
            if (sweep <= 1e-12)
            {
                sweep += 2 * System.Math.PI;
            }

            // The start radius is turned by half the sweep about the normal. In the 3π/2 example
            // that is 135°, giving (-r/√2, r/√2, 0). For a full circle it is π, which gives the
            // point opposite the start.
            return this.step_arc_center + start.RotateBy(sweep / 2, this.step_arc_normal);
        }
    }

    /// <summary>
    /// An elliptical arc or full ellipse.
    /// </summary>
    internal class StepEllipse : StepEdge
    {
        private readonly Point3d _Start;
        private readonly Point3d _End;

        /// <summary>
        /// Only the centre carries an index; start and end are kept as points.
        /// </summary>
        internal StepEllipse(Point3d center, Point3d start, Point3d end, double majorRadius, double minorRadius, Vector3d majorAxis, Vector3d minorAxis, Vector3d normal, int centerIndex)
        {
            this.step_ellipse_center = center;
            this._Start = start;
            this._End = end;
            this.major_length = majorRadius;
            this.minor_length = minorRadius;
            this.major_axis = majorAxis;
            this.minor_axis = minorAxis;
            this.step_ellipse_normal = normal;
            this.CenterIndex = centerIndex;
        }

        internal Point3d step_ellipse_center { get; }

        internal double major_length { get; }

        internal double minor_length { get; }

        internal Vector3d major_axis { get; }

        internal Vector3d minor_axis { get; }

        internal Vector3d step_ellipse_normal { get; }

        internal int CenterIndex { get; }

        internal override Point3d GetStartpoint() => this._Start;

        internal override Point3d GetEndpoint() => this._End;
    }

    /// <summary>
    /// A B-spline edge. The knot vector is kept as its distinct values with their multiplicities,
    /// as STEP writes it: (0,0,0,1,2,2,2) gives values (0,1,2) and counts (3,1,3).
    /// </summary>
    internal class StepNurbs : StepEdge
    {
        /// <summary>
        /// The control points are copied out of the host collection in their order, so the curve's
        /// ends are the first and last entries.
        /// </summary>
        private readonly List<Point3d> _ControlPoints = new List<Point3d>();
        /// <summary>
        /// _KnotValues and _KnotUseCount run in parallel: entry i of the counts says how often
        /// value i occurs.
        /// </summary>
        private readonly List<double> _KnotValues = new List<double>();
        private readonly List<int> _KnotUseCount = new List<int>();

        /// <summary>
        /// controlPointIndices is kept as the same list object, not copied.
        /// </summary>
        internal StepNurbs(int degree, Point3dCollection controlPoints, KnotCollection knots, List<int> controlPointIndices)
        {
            this.Degree = degree;
            this.ControlPointIndices = controlPointIndices;
            foreach (Point3d point in controlPoints)
            {
                this._ControlPoints.Add(point);
            }

            // A knot is merged only with the last distinct value, so equal knots add up only when
            // they are adjacent, as in a non-decreasing knot vector. Values closer than 1e-12
            // count as one, so (0, 1e-13, 1) gives values (0, 1) and counts (2, 1).
            foreach (double knot in knots)
            {
                // On the first knot last is -1, so the else branch always opens the first entry.
                int last = this._KnotValues.Count - 1;
                if (last >= 0 && System.Math.Abs(this._KnotValues[last] - knot) < 1e-12)
                {
                    this._KnotUseCount[last]++;
                }
                else
                {
                    this._KnotValues.Add(knot);
                    this._KnotUseCount.Add(1);
                }
            }
        }

        internal int Degree { get; }

        internal List<int> ControlPointIndices { get; }

        internal IEnumerable<Point3d> Control_points => this._ControlPoints;

        internal IEnumerable<int> KnotUseCount => this._KnotUseCount;

        internal IEnumerable<double> KnotValues => this._KnotValues;

        /// <summary>
        /// First() and Last() throw on a spline without control points. The control-point ends lie
        /// on the curve when the end knots have multiplicity degree + 1.
        /// </summary>
        internal override Point3d GetStartpoint() => this._ControlPoints.First();

        internal override Point3d GetEndpoint() => this._ControlPoints.Last();
    }
}
