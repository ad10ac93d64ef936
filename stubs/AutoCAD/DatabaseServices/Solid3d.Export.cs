// Stands in for the host's 3D solid: it carries its boundary (faces on planes, cylinders, cones; loops of shared edges).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Solid3d : Entity
    {
        private readonly List<BoundaryRepresentation.Face> _BoundaryFaces = new List<BoundaryRepresentation.Face>();

        internal IEnumerable<BoundaryRepresentation.Face> BoundaryFaces => _BoundaryFaces;

        /// <summary>Sets the solid's boundary to the given faces.</summary>
        public void SetBoundary(IEnumerable<BoundaryRepresentation.Face> faces)
        {
            _BoundaryFaces.Clear();
            _BoundaryFaces.AddRange(faces);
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
                return new BoundaryRepresentation.Face(new Plane(p[c[0]], normal), true, loop);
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
        /// truncated cone about the Z axis, centred at the origin; round only (the y radius is ignored).</summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            var bottomCenter = new Point3d(0, 0, -height / 2);
            var topCenter = new Point3d(0, 0, height / 2);
            var bottom = new Edge(new CircularArc3d(bottomCenter, Vector3d.ZAxis, Vector3d.XAxis, xRadius, 0, 2 * Math.PI));
            Edge top = topXRadius > 0 ? new Edge(new CircularArc3d(topCenter, Vector3d.ZAxis, Vector3d.XAxis, topXRadius, 0, 2 * Math.PI)) : null;
            var faces = new List<BoundaryRepresentation.Face>();
            faces.Add(new BoundaryRepresentation.Face(new Plane(bottomCenter, -Vector3d.ZAxis), true, new BoundaryLoop(LoopType.LoopExterior, bottom)));
            if (top != null)
            {
                faces.Add(new BoundaryRepresentation.Face(new Plane(topCenter, Vector3d.ZAxis), true, new BoundaryLoop(LoopType.LoopExterior, top)));
            }
            Surface side;
            if (Math.Abs(topXRadius - xRadius) < 1e-12)
            {
                side = new Cylinder(xRadius, bottomCenter, Vector3d.ZAxis, Vector3d.XAxis, true);
            }
            else
            {
                side = new Cone(xRadius, bottomCenter, Vector3d.ZAxis, Vector3d.XAxis, Math.Atan2(xRadius - topXRadius, height));
            }
            faces.Add(top != null
                ? new BoundaryRepresentation.Face(side, true, new BoundaryLoop(LoopType.LoopExterior, bottom), new BoundaryLoop(LoopType.LoopInterior, top))
                : new BoundaryRepresentation.Face(side, true, new BoundaryLoop(LoopType.LoopExterior, bottom)));
            SetBoundary(faces);
        }
    }
}
