// Stands in for the host's 3D solid: it carries its boundary (faces on planes, cylinders, cones; loops of shared edges).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Solid3d : Entity
    {
        private List<BoundaryRepresentation.Face> _BoundaryFaces = new List<BoundaryRepresentation.Face>();

        internal IEnumerable<BoundaryRepresentation.Face> BoundaryFaces => _BoundaryFaces;

        /// <summary>Sets the solid's boundary to the given faces (a new list: a copy of the solid keeps its own).</summary>
        public void SetBoundary(IEnumerable<BoundaryRepresentation.Face> faces)
        {
            _BoundaryFaces = new List<BoundaryRepresentation.Face>(faces);
        }

        /// <summary>The boundary's surfaces and curves moved by the matrix (a move, turn or uniform scale); faces keep sharing their edges.</summary>
        private void TransformBoundary(Matrix3d transform)
        {
            var edges = new Dictionary<Edge, Edge>();
            Func<Edge, Edge> moved = e =>
            {
                Edge m;
                if (!edges.TryGetValue(e, out m))
                {
                    m = new Edge(Transformed(((ExternalCurve3d)e.Curve).NativeCurve, transform));
                    edges.Add(e, m);
                }
                return m;
            };
            SetBoundary(_BoundaryFaces.Select(f => new BoundaryRepresentation.Face(Transformed(((ExternalBoundedSurface)f.Surface).BaseSurface, transform), f.IsOrientToSurface,
                f.LoopList.Select(l => new BoundaryLoop(l.LoopType, l.Edges.Select(moved).ToArray())).ToArray())).ToList());
        }

        private static Surface Transformed(Surface surface, Matrix3d m)
        {
            switch (surface)
            {
                case Plane plane:
                    return new Plane(plane.PointOnPlane.TransformBy(m), plane.Normal.TransformBy(m));
                case Cylinder cylinder:
                    return new Cylinder(cylinder.Radius * cylinder.ReferenceAxis.TransformBy(m).Length, cylinder.Origin.TransformBy(m), cylinder.AxisOfSymmetry.TransformBy(m), cylinder.ReferenceAxis.TransformBy(m), cylinder.IsOuterNormal);
                case Cone cone:
                    return new Cone(cone.BaseRadius * cone.ReferenceAxis.TransformBy(m).Length, cone.BaseCenter.TransformBy(m), cone.AxisOfSymmetry.TransformBy(m), cone.ReferenceAxis.TransformBy(m), cone.HalfAngle);
                default:
                    throw new NotSupportedException("no transformation for " + surface?.GetType().Name);
            }
        }

        private static Curve3d Transformed(Curve3d curve, Matrix3d m)
        {
            switch (curve)
            {
                case LineSegment3d line:
                    return new LineSegment3d(line.StartPoint.TransformBy(m), line.EndPoint.TransformBy(m));
                case CircularArc3d arc:
                    return new CircularArc3d(arc.Center.TransformBy(m), arc.Normal.TransformBy(m), arc.ReferenceVector.TransformBy(m), arc.Radius * arc.ReferenceVector.TransformBy(m).Length, arc.StartAngle, arc.EndAngle);
                default:
                    throw new NotSupportedException("no transformation for " + curve?.GetType().Name);
            }
        }

        /// <summary>A box centred at the origin with its edges along the axes. Each face's loop runs
        /// counter-clockwise about its outward normal.</summary>
        public void CreateBox(double lengthX, double lengthY, double lengthZ)
        {
            double x = lengthX / 2, y = lengthY / 2, z = lengthZ / 2;
            // corners: bottom 0..3, top 4..7, counter-clockwise seen from above
            var p = new[]
            {
                new Point3d(-x, -y, -z), new Point3d(x, -y, -z), new Point3d(x, y, -z), new Point3d(-x, y, -z),
                new Point3d(-x, -y, z), new Point3d(x, -y, z), new Point3d(x, y, z), new Point3d(-x, y, z),
            };
            var edges = new Dictionary<long, Edge>();
            Func<int, int, Edge> edge = (a, b) =>
            {
                long key = Math.Min(a, b) * 8 + Math.Max(a, b);
                Edge e;
                if (!edges.TryGetValue(key, out e))
                {
                    e = new Edge(new LineSegment3d(p[a], p[b]));
                    edges.Add(key, e);
                }
                return e;
            };
            Func<Vector3d, int[], BoundaryRepresentation.Face> face = (normal, c) =>
            {
                var loop = new BoundaryLoop(LoopType.LoopExterior, edge(c[0], c[1]), edge(c[1], c[2]), edge(c[2], c[3]), edge(c[3], c[0]));
                return new BoundaryRepresentation.Face(new Plane(p[c[0]], normal), false, loop);
            };
            SetBoundary(new[]
            {
                face(-Vector3d.ZAxis, new[] { 0, 3, 2, 1 }),
                face(Vector3d.ZAxis, new[] { 4, 5, 6, 7 }),
                face(-Vector3d.YAxis, new[] { 0, 1, 5, 4 }),
                face(Vector3d.XAxis, new[] { 1, 2, 6, 5 }),
                face(Vector3d.YAxis, new[] { 2, 3, 7, 6 }),
                face(-Vector3d.XAxis, new[] { 3, 0, 4, 7 }),
            });
        }

        /// <summary>A cylinder (top radius equal to the base radius), a cone (top radius 0) or a
        /// truncated cone about the Z axis, centred at the origin; round only (the y radius is ignored).
        /// As the exporters read it: the bottom circle runs clockwise seen from above, the top one
        /// counter-clockwise; the caps lie on planes facing into the solid; a cone starts at its tip,
        /// its axis pointing from the solid to the tip.</summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            var bottomCenter = new Point3d(0, 0, -height / 2);
            var topCenter = new Point3d(0, 0, height / 2);
            var bottom = new Edge(new CircularArc3d(bottomCenter, -Vector3d.ZAxis, Vector3d.XAxis, xRadius, 0, 2 * Math.PI));
            Edge top = topXRadius > 0 ? new Edge(new CircularArc3d(topCenter, Vector3d.ZAxis, Vector3d.XAxis, topXRadius, 0, 2 * Math.PI)) : null;
            var faces = new List<BoundaryRepresentation.Face>();
            faces.Add(new BoundaryRepresentation.Face(new Plane(bottomCenter, Vector3d.ZAxis), true, new BoundaryLoop(LoopType.LoopExterior, bottom)));
            if (top != null)
            {
                faces.Add(new BoundaryRepresentation.Face(new Plane(topCenter, -Vector3d.ZAxis), true, new BoundaryLoop(LoopType.LoopExterior, top)));
            }
            Surface side;
            if (Math.Abs(topXRadius - xRadius) < 1e-12)
            {
                side = new Cylinder(xRadius, bottomCenter, Vector3d.ZAxis, Vector3d.XAxis, true);
            }
            else
            {
                double tip = xRadius * height / (xRadius - topXRadius);
                side = new Cone(0, bottomCenter + Vector3d.ZAxis * tip, tip > 0 ? Vector3d.ZAxis : -Vector3d.ZAxis, Vector3d.XAxis, Math.Atan2(Math.Abs(xRadius - topXRadius), height));
            }
            faces.Add(top != null
                ? new BoundaryRepresentation.Face(side, false, new BoundaryLoop(LoopType.LoopExterior, bottom), new BoundaryLoop(LoopType.LoopInterior, top))
                : new BoundaryRepresentation.Face(side, false, new BoundaryLoop(LoopType.LoopExterior, bottom)));
            SetBoundary(faces);
        }
    }
}
