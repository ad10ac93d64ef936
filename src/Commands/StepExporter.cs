namespace RalvoNor.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Autodesk.AutoCAD.BoundaryRepresentation;
    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// Step Exporter
    /// </summary>
    internal class StepExporter : IDisposable
    {
        #region constants

        /// <summary>
        /// string for cartesian point
        /// </summary>
        private const string step_Cartesian = "CARTESIAN_POINT";

        /// <summary>
        /// string for nurbs
        /// </summary>
        private const string step_nurb = "B_SPLINE_CURVE_WITH_KNOTS";

        /// <summary>
        /// true
        /// </summary>
        private const string step_True = ".T.";

        /// <summary>
        /// false
        /// </summary>
        private const string step_False = ".F.";

        /// <summary>
        /// curve form
        /// </summary>
        private const string step_Spline_Form = ".UNSPECIFIED.";

        /// <summary>
        /// knot specification
        /// </summary>
        private const string step_Knot_Specification = ".UNSPECIFIED.";

        #endregion constants

        #region fields

        /// <summary>
        /// local sw
        /// </summary>
        private readonly StreamWriter _Sw;

        /// <summary>
        /// tolerance
        /// </summary>
        private const double _Tolerance = 0.00000001;

        /// <summary>
        /// cartesian points
        /// </summary>
        private readonly List<Point3d> _CartesianPoints = new List<Point3d>();

        /// <summary>
        /// cartesian point id's
        /// </summary>
        private readonly List<StepId> _CartesianPointIds = new List<StepId>();

        /// <summary>
        /// vertices
        /// </summary>
        private readonly Dictionary<string, StepId> _VertexIds = new Dictionary<string, StepId>();

        /// <summary>
        /// direction vectors
        /// </summary>
        private readonly List<Vector3d> _DirectionVectors = new List<Vector3d>();

        /// <summary>
        /// direction id's
        /// </summary>
        private readonly List<StepId> _DirectionIds = new List<StepId>();

        /// <summary>
        /// edges
        /// </summary>
        private readonly List<StepEdge> _Edges = new List<StepEdge>();

        /// <summary>
        /// edge id's
        /// </summary>
        private readonly List<StepId> _EdgeIds = new List<StepId>();

        #endregion fields

        #region properties

        /// <summary>
        /// id pool of exporter
        /// </summary>
        private StepIdPool IdPool { get; } = new StepIdPool();

        /// <summary>
        /// full filename will be fetched in constructor
        /// </summary>
        private string FullFileName { get; }

        #endregion properties

        #region constructor

        /// <summary>
        /// defaultconstructor
        /// </summary>
        /// <param name="fileName"></param>
        internal StepExporter(string fileName)
        {
            this.FullFileName = fileName;
            this._Sw = new StreamWriter(fileName);
        }

        #endregion constructor

        #region methods

        private static string Format(double value)
        {
            // The invariant culture keeps '.' as the decimal sign, and the format always keeps at
            // least one decimal so reals stay reals. Example: 2 becomes "2.0" and 0.125 becomes
            // "0.125".
            return value.ToString("0.0#############", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// write a closed shell
        /// </summary>
        /// <param name="closedShell"></param>
        /// <returns></returns>
        public StepId WriteClosedShell(ClosedShell closedShell)
        {
            var faceIds = closedShell.FaceIds;
            var id = this.IdPool.GetNext();

            var sb = new StringBuilder();
            sb.Append($"{id}=CLOSED_SHELL('',(");
            // At least one face id is required; First() throws on an empty list.
            sb.Append($"{faceIds.First()}");
            foreach (var faceId in faceIds.Skip(1))
            {
                sb.Append($",{faceId}");
            }

            sb.Append("));");
            Write80(this._Sw, sb.ToString());

            return id;
        }

        /// <summary>
        /// check if point is added and add it if not
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private StepId CheckAndAddPoint(Point3d point)
        {
            // The point count is taken before GetOrAddPoint, because that call appends unseen
            // points. An index below the old count means the point was already known and already
            // has an id; an index equal to the old count means it was just appended and still
            // needs its CARTESIAN_POINT line.
            var count = this._CartesianPoints.Count;
            var index = GetOrAddPoint(point);
            // This relies on _CartesianPointIds being filled in the same order as
            // _CartesianPoints, so both lists share indices. WriteCartesianPoints writes every
            // collected point first to establish that alignment.
            if (index < count)
            {
                return this._CartesianPointIds[index];
            }

            // WriteCartesianPoint appends the new id, so the id lands at the same index
            // GetOrAddPoint just gave the point.
            return WriteCartesianPoint(point);
        }

        /// <summary>
        /// check and add vertex
        /// </summary>
        /// <param name="pointId"></param>
        /// <returns></returns>
        private StepId CheckAndAddVertex(StepId pointId)
        {
            // Vertices are keyed by the text of the point id, so each cartesian point gets at most
            // one VERTEX_POINT. Edges meeting at a point then share a vertex, which the closed
            // shell relies on.
            var key = pointId.ToString();
            if (this._VertexIds.TryGetValue(key, out var id))
            {
                return id;
            }

            id = this.IdPool.GetNext();
            var line = $"{id}=VERTEX_POINT('',{pointId});";

            Write80(this._Sw, line);
            this._VertexIds.Add(key, id);
            return id;
        }

        /// <summary>
        /// check if vector is added and add it if not
        /// </summary>
        /// <param name="vector"></param>
        private StepId CheckAndAddDirection(Vector3d vector)
        {
            // The same old-count check as for points. _DirectionIds must stay index-aligned with
            // _DirectionVectors, which holds because every new direction is written and its id
            // appended right here.
            var count = this._DirectionVectors.Count;
            var index = GetOrAddVector(vector);
            if (index < count)
            {
                return this._DirectionIds[index];
            }

            var vecId = this.IdPool.GetNext();
            var line = $"{vecId}=DIRECTION('',({Format(vector.X)},{Format(vector.Y)},{Format(vector.Z)}));";
            Write80(this._Sw, line);
            this._DirectionIds.Add(vecId);
            return vecId;
        }

        /// <summary>
        /// write an axis placement
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="reference"></param>
        /// <param name="axisDir"></param>
        /// <returns></returns>
        private StepId WriteAxis(Point3d origin, Vector3d reference, Vector3d axisDir)
        {
            var originId = this.CheckAndAddPoint(origin);

            // The axis direction is added before the reference direction. Each direction is
            // written only once, so a shared direction is written at its first use.
            var axisDirId = this.CheckAndAddDirection(axisDir);
            var refId = this.CheckAndAddDirection(reference);

            var placementId = this.IdPool.GetNext();
            var line = $"{placementId}=AXIS2_PLACEMENT_3D('',{originId},{axisDirId},{refId});";
            Write80(this._Sw, line);

            return placementId;
        }

        /// <summary>
        /// write cylinder
        /// </summary>
        /// <param name="cylinder"></param>
        /// <returns></returns>
        public StepId WriteCylinder(Cylinder cylinder)
        {
            var axisId = WriteAxis(cylinder.Origin, cylinder.ReferenceAxis, cylinder.AxisOfSymmetry);

            var cylId = this.IdPool.GetNext();
            var line = $"{cylId}=CYLINDRICAL_SURFACE('',{axisId},{Format(cylinder.Radius)});";
            Write80(this._Sw, line);

            return cylId;
        }

        /// <summary>
        /// write cone
        /// </summary>
        /// <param name="cone"></param>
        /// <returns></returns>
        public StepId WriteCone(Cone cone)
        {
            var axisId = WriteAxis(cone.BaseCenter, cone.ReferenceAxis, cone.AxisOfSymmetry);

            var coneId = this.IdPool.GetNext();
            // HalfAngle is written as given. The representation context declares plane angles in
            // radians.
            var line = $"{coneId}=CONICAL_SURFACE('',{axisId},{Format(cone.BaseRadius)},{Format(cone.HalfAngle)});";
            Write80(this._Sw, line);

            return coneId;
        }

        /// <summary>
        /// write torus
        /// </summary>
        /// <param name="torus"></param>
        /// <returns></returns>
        public StepId WriteTorus(Torus torus)
        {
            var axisId = WriteAxis(torus.Center, torus.ReferenceAxis, torus.AxisOfSymmetry);

            var torusId = this.IdPool.GetNext();
            var line = $"{torusId}=TOROIDAL_SURFACE('',{axisId},{Format(torus.MajorRadius)},{Format(torus.MinorRadius)});";
            Write80(this._Sw, line);

            return torusId;
        }

        /// <summary>
        /// write plane
        /// </summary>
        /// <param name="plane"></param>
        /// <returns></returns>
        public StepId WritePlane(Plane plane)
        {
            // The plane's own X axis is used as the reference direction and its normal as the
            // axis, which keeps the two perpendicular.
            var cSys = plane.GetCoordinateSystem();

            var axisId = WriteAxis(cSys.Origin, cSys.Xaxis, plane.Normal);

            var planeId = this.IdPool.GetNext();
            var line = $"{planeId}=PLANE('',{axisId});";
            Write80(this._Sw, line);

            return planeId;
        }

        /// <summary>
        /// compute face direction with a hierarchic heuristic
        /// </summary>
        /// <param name="face"></param>
        /// <param name="isClockwise"></param>
        /// <param name="isCylinder"></param>
        /// <param name="isouter"></param>
        /// <param name="edgecount"></param>
        /// <returns></returns>
        public string computeFaceDirection(Face face,//face
                                           bool isClockwise, //is cw
                                           bool isCylinder, // is cyl
                                           bool isouter, // isouter for Cyl
                                           int edgecount)
        {
            // The later rules overwrite the earlier ones, so only the last matching block decides
            // the result. For non-cylinders the final rule returns .T. whenever the loop is
            // counterclockwise and not oriented to the surface.
            var ret = "";

            //common between cylinder and parametrized
            // face
            if (isClockwise)
            {
                ret = step_True;//T
            }
            else
            {
                ret = step_False;//F
            }

            // face
            if (face.IsOrientToSurface)
            {
                ret = step_True;
            }

            //normal for cyl outer
            if (!isClockwise & isCylinder && !face.IsOrientToSurface)
            {
                ret = step_True;
            }

            //clockwise, not a cylinder
            if (isClockwise && !isCylinder && !face.IsOrientToSurface)
            {
                ret = step_False;
            }

            //special  cyl
            if (isCylinder)
            {
                // For cylinders the outer-normal flag is compared with the face orientation; they
                // agree when both are true or both are false.
                if (isouter == face.IsOrientToSurface)
                {
                    ret = step_True;
                }
                else
                {
                    ret = step_False;
                    if (isouter)
                    {
                        ret = step_True;
                    }
                }
            }
            else
            {
                //normal body for parametrized
                if (isClockwise)
                {
                    ret = step_True;
                    if (face.IsOrientToSurface)
                    {
                        ret = step_True;
                    }
                }
                else
                {
                    ret = step_False;
                    if (face.IsOrientToSurface)
                    {
                        ret = step_True;
                    }
                }
            }

            //cylinder cap parametrized
            if (isClockwise & isCylinder && face.IsOrientToSurface)
            {
                ret = step_True;
            }

            // cylinder cycle-loop special CCW true,CW false
            if (isCylinder)
            {
                // Cylinder loops made of a single edge, such as a full circle on a cap edge,
                // override everything else: clockwise gives .F., otherwise .T..
                if (edgecount == 1)
                {
                    if (isClockwise)
                    {
                        ret = step_False;
                    }
                    else
                    {
                        ret = step_True;
                    }
                }
            }
            else
            {
                //counterclockwise loop not oriented to surface
                if (!isClockwise && !face.IsOrientToSurface)
                {
                    ret = step_True;
                }
            }

            return ret;
        }

        /// <summary>
        /// with the edge ids we build a loop out of edges and write the face bound of it
        /// </summary>
        /// <param name="face"></param>
        /// <param name="edgeIds"></param>
        /// <param name="type"></param>
        /// <param name="isClockwise"></param>
        public StepId WriteLoopAndFace(Face face, List<StepId> edgeIds, LoopType type, bool isClockwise)
        {
            // The loop id is taken before the face-bound id, so the EDGE_LOOP always has the lower
            // number.
            var loopId = this.IdPool.GetNext();

            // IsOuterNormal computation for cylinders
            var boundedSurface = (ExternalBoundedSurface)face.Surface;

            var basesurface = boundedSurface.BaseSurface;
            //surface type as string
            var surfaceType = basesurface.GetType();
            //for normal  cylinder we need this information else this is not relevant if true or false
            var iscyl = false;

            var isouter = true;

            // The type is matched by name; only Cylinder uses IsOuterNormal, and other surfaces
            // fall back to IsOrientToSurface.
            if (surfaceType.Name == "Cylinder")
            {
                iscyl = true;

                var cylinder = (Cylinder)basesurface;
                isouter = cylinder.IsOuterNormal;
            }
            else
            {
                isouter = face.IsOrientToSurface;
            }

            var line = new StringBuilder();
            line.Append($"{loopId}=EDGE_LOOP('',(");
            // The edge list must be non-empty, and its Count is passed on as the loop's edge
            // count.
            line.Append($"{edgeIds.First()}");
            foreach (var edgeId in edgeIds.Skip(1))
            {
                line.Append($",{edgeId}");
            }

            line.Append("));");
            Write80(this._Sw, line.ToString());

            var faceDirection = computeFaceDirection(face,  //face
                                                     isClockwise,
                                                     iscyl,
                                                     isouter,
                                                     edgeIds.Count);

            var faceId = this.IdPool.GetNext();
            var bound = type == LoopType.LoopExterior ? "FACE_OUTER_BOUND" : "FACE_BOUND";

            var faceLine = $"{faceId}={bound}('',{loopId},{faceDirection});";
            Write80(this._Sw, faceLine);

            return faceId;
        }

        /// <summary>
        /// an advanced_face consists of one target surface and a number of face bounds
        /// </summary>
        /// <param name="faceIds"></param>
        /// <param name="baseGeometryId"></param>
        /// <param name="IsOrientToSurface"></param>
        public StepId WriteAdvancedFace(List<StepId> faceIds, StepId baseGeometryId, bool IsOrientToSurface)
        {
            // The same_sense flag is inverted from IsOrientToSurface: true writes .F..
            var sameDir = IsOrientToSurface ? step_False : step_True;
            var advFaceId = this.IdPool.GetNext();

            var sb = new StringBuilder();
            sb.Append($"{advFaceId}=ADVANCED_FACE('',(");
            sb.Append($"{faceIds.First()}");
            foreach (var id in faceIds.Skip(1))
            {
                sb.Append($",{id}");
            }

            sb.Append($"),{baseGeometryId},{sameDir});");
            Write80(this._Sw, sb.ToString());
            return advFaceId;
        }

        /// <summary>
        /// tolerance for equal points and vectors
        /// </summary>
        private static Tolerance Delta { get; } = new Tolerance(0.00000001, 0.00000001);

        /// <summary>
        /// larger tolerance for duplicates
        /// </summary>
        private static Tolerance PolygonDelta { get; } = new Tolerance(0.000001, 0.000001);

        /// <summary>
        /// compare two edges: 1 same direction, -1 reversed, 0 different
        /// </summary>
        /// <param name="firstStart"></param>
        /// <param name="firstEnd"></param>
        /// <param name="secondStart"></param>
        /// <param name="secondEnd"></param>
        /// <returns></returns>
        private int CheckEdge(Point3d firstStart, Point3d firstEnd,
            Point3d secondStart, Point3d secondEnd)
        {
            // Delta is 1e-8, tighter than the 1e-6 PolygonDelta used while chaining loops.
            if (firstStart.IsEqualTo(secondStart, Delta)
                && firstEnd.IsEqualTo(secondEnd, Delta))
            {
                return 1;
            }

            if (firstEnd.IsEqualTo(secondStart, Delta)
                && firstStart.IsEqualTo(secondEnd, Delta))
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// IsCounterClockwise true means acad counterclock
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static bool IsCounterClockwise(List<Point3d> polygon,
                                              Vector3d normal)
        {
            // With fewer than 3 points the area is undefined, and the loop is treated as
            // counterclockwise.
            var count = polygon.Count;
            if (count < 3)
            {
                return true;
            }

            //a set of 3d points
            var polyArray = new Cpl_Net.Point3dArray();

            //copy the points
            foreach (var pt in polygon)
            {
                polyArray.append(new Cpl_Net.Point3d(pt.X, pt.Y, pt.Z));
            }

            //create a world to plane matrix around normal
            var matrix3d = new Cpl_Net.Matrix3d();
            // The points are moved into the plane of the normal so that only x and y count in the
            // area sum.
            matrix3d.setToWorldToPlane(new Cpl_Net.Vector3d(normal.X, normal.Y, normal.Z));

            //compute coordinates of all the pts
            for (int i = 0; i < polyArray.len(); i++)
            {
                var ptN = polyArray.getPt(i).transformBy(matrix3d);
                polyArray.setPtAt(i, ptN);
            }

            double area = 0.0;
            for (int j = 0; j < polyArray.len(); j++)
            {
                var first = polyArray.getPt(j);
                // Taking the index mod count closes the polygon from the last point back to the
                // first. Example: with 4 points, j = 3 pairs with point 0.
                var next = polyArray.getPt((j + 1) % count);

                //we need 2 dimensions
                var X = first.x;
                var Y = first.y;
                var X1 = next.x;
                var Y1 = next.y;

                //compute area net summary
                area += (Y1 - Y) * (X1 + X);
            }

            // 0 is area 0, <0 cw, else ccw
            return area > 0;
        }

        /// <summary>
        /// constructs a polygon out of unordered edges. We need a
        /// coordinate closed loop of points with no jumps.
        /// </summary>
        /// <param name="polygon"> growing polygon</param>
        /// <param name="edgeIndex"> current edge index</param>
        public void PolyAdd(List<Point3d> polygon, int edgeIndex)
        {
            //this is the current step edge, an arc with its middle point so that the polygon follows it
            var points = EdgePoints(edgeIndex);
            var startpoint = points.First();
            var endpoint = points.Last();

            //first edge, add its points
            if (polygon.Count == 0)
            {
                polygon.AddRange(points);
                return;
            }

            //second edge may connect to the start of the first edge only: the first edge is turned round
            var last = polygon.Last();
            if (!last.IsEqualTo(startpoint, PolygonDelta) && !last.IsEqualTo(endpoint, PolygonDelta)
                && (polygon[0].IsEqualTo(startpoint, PolygonDelta) || polygon[0].IsEqualTo(endpoint, PolygonDelta)))
            {
                polygon.Reverse();
                last = polygon.Last();
            }

            //new edge fits ending loop point, we add its other points
            // A later edge is appended only if it touches the current end; an edge that matches
            // neither end is silently skipped. Edges must therefore be supplied in connected
            // order.
            if (last.IsEqualTo(startpoint, PolygonDelta))
            {
                polygon.AddRange(points.Skip(1));
                return;
            }

            if (last.IsEqualTo(endpoint, PolygonDelta))
            {
                points.Reverse();
                polygon.AddRange(points.Skip(1));
            }
        }

        /// <summary>
        /// the points of an edge from its start to its end: an arc with its middle point
        /// </summary>
        /// <param name="edgeIndex"></param>
        private List<Point3d> EdgePoints(int edgeIndex)
        {
            var edge = this._Edges[edgeIndex];
            var points = new List<Point3d> { edge.GetStartpoint(), edge.GetEndpoint() };
            if (edge is StepCircle circle)
            {
                points.Insert(1, circle.GetMidpoint());
            }

            return points;
        }

        /// <summary>
        /// write an oriented edge, the orientation is taken from the direction of the edge in the polygon
        /// </summary>
        /// <param name="polygon">building polygon</param>
        /// <param name="edgeIndex"></param>
        public StepId WriteOrientedEdge(List<Point3d> polygon, int edgeIndex)
        {
            var startpoint = this._Edges[edgeIndex].GetStartpoint();
            var nextpoint = EdgePoints(edgeIndex)[1];

            var isSameOrientation = false;

            // find same points in polygon as of vertices of oriented edge
            for (int i = 0; i < polygon.Count; i++)
            {
                var start = polygon[i];
                // The edge counts as forward when its start is followed by its next point (its
                // end, or an arc's middle) in the polygon. The modulo lets the last point wrap to
                // the first. If the start point is not found, the edge defaults to .F..
                if (startpoint.IsEqualTo(start, PolygonDelta))
                {
                    var next = polygon[(i + 1) % polygon.Count];
                    isSameOrientation = nextpoint.IsEqualTo(next, PolygonDelta);
                    break;
                }
            }

            var orientation = isSameOrientation ? step_True : step_False;

            var edgeId = this.IdPool.GetNext();
            var line = $"{edgeId}=ORIENTED_EDGE('',*,*,{this._EdgeIds[edgeIndex]},{orientation});";

            Write80(this._Sw, line);
            return edgeId;
        }

        /// <summary>
        /// write an oriented edge with given orientation
        /// </summary>
        /// <param name="edgeIndex"></param>
        /// <param name="isSameOrientation"></param>
        public StepId WriteOrientedEdge(int edgeIndex, bool isSameOrientation)
        {
            var edgeId = this.IdPool.GetNext();
            var orientation = isSameOrientation ? step_True : step_False;
            var line = $"{edgeId}=ORIENTED_EDGE('',*,*,{this._EdgeIds[edgeIndex]},{orientation});";
            Write80(this._Sw, line);
            return edgeId;
        }

        /// <summary>
        /// find the index of the edge matching the curve, as we return edge index, we know also this._EdgeIds[edgeIndex]
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="edgeIndex"></param>
        public void FindEdgeIndex(Curve3d curve, ref int edgeIndex)
        {
            // reversedIndex holds a reversed match (-1 from CheckEdge). It is used only when no
            // same-direction match was found, so forward matches win. The caller must pass
            // edgeIndex below 0 for this fallback to apply.
            var reversedIndex = -1;
            switch (curve)
            {
                case NurbCurve3d nurb:
                    {
                        var start = nurb.ControlPointAt(0);
                        var end = nurb.ControlPointAt(nurb.NumberOfControlPoints - 1);
                        for (int i = 0; i < this._Edges.Count; i++)
                        {
                            if (this._Edges[i] is StepNurbs)
                            {
                                var edgeStart = this._Edges[i].GetStartpoint();
                                var edgeEnd = this._Edges[i].GetEndpoint();

                                // Spline ends are compared through their first and last control
                                // points, the same way StepNurbs edges report their ends.
                                var result = CheckEdge(start, end, edgeStart, edgeEnd);
                                switch (result)
                                {
                                    case 1:
                                        edgeIndex = i;
                                        break;

                                    case -1:
                                        reversedIndex = i;
                                        break;
                                }
                            }
                        }

                        if (edgeIndex < 0)
                        {
                            edgeIndex = reversedIndex;
                            return;
                        }
                    }

                    break;

                case EllipticalArc3d elarc:
                    {
                        for (int i = 0; i < this._Edges.Count; i++)
                        {
                            if (this._Edges[i] is StepEllipse)
                            {
                                var edgeStart = this._Edges[i].GetStartpoint();
                                var edgeEnd = this._Edges[i].GetEndpoint();

                                var result = CheckEdge(elarc.StartPoint, elarc.EndPoint, edgeStart, edgeEnd);
                                switch (result)
                                {
                                    case 1:
                                        // Arcs with equal end points can still differ, for example
                                        // two halves of one circle, so the center must also match
                                        // within 0.0001.
                                        if (elarc.Center.DistanceTo(((StepEllipse)this._Edges[i]).step_ellipse_center) < 0.0001)
                                        {
                                            edgeIndex = i;
                                        }

                                        break;

                                    case -1:
                                        {
                                            if (elarc.Center.DistanceTo(((StepEllipse)this._Edges[i]).step_ellipse_center) < 0.0001)
                                            {
                                                reversedIndex = i;
                                            }
                                        }
                                        break;
                                }
                            }
                        }

                        if (edgeIndex < 0)
                        {
                            edgeIndex = reversedIndex;
                            return;
                        }
                    }

                    break;

                case CircularArc3d arc:
                    {
                        for (int i = 0; i < this._Edges.Count; i++)
                        {
                            if (this._Edges[i] is StepCircle)
                            {
                                var edgeStart = this._Edges[i].GetStartpoint();
                                var edgeEnd = this._Edges[i].GetEndpoint();

                                var result = CheckEdge(arc.StartPoint, arc.EndPoint, edgeStart, edgeEnd);
                                switch (result)
                                {
                                    case 1:
                                        if (arc.Center.DistanceTo(((StepCircle)this._Edges[i]).step_arc_center) < 0.0001)
                                        {
                                            edgeIndex = i;
                                        }

                                        break;

                                    case -1:
                                        {
                                            if (arc.Center.DistanceTo(((StepCircle)this._Edges[i]).step_arc_center) < 0.0001)
                                            {
                                                reversedIndex = i;
                                            }
                                        }
                                        break;
                                }
                            }
                        }

                        if (edgeIndex < 0)
                        {
                            edgeIndex = reversedIndex;
                            return;
                        }
                    }

                    break;

                case LineSegment3d line:
                    {
                        for (int i = 0; i < this._Edges.Count; i++)
                        {
                            if (this._Edges[i] is StepLine)
                            {
                                var edgeStart = this._Edges[i].GetStartpoint();
                                var edgeEnd = this._Edges[i].GetEndpoint();
                                var result = CheckEdge(line.StartPoint, line.EndPoint, edgeStart, edgeEnd);
                                switch (result)
                                {
                                    case 1:
                                        edgeIndex = i;
                                        // Setting i to Count stops the scan at the first line in
                                        // either direction. Lines have no fallback, because their
                                        // direction is set later through the polygon.
                                        i = this._Edges.Count;
                                        break;

                                    case -1:
                                        {
                                            edgeIndex = i;
                                            i = this._Edges.Count;
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// get index of like point or add and return next index
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private int GetOrAddPoint(Point3d point)
        {
            for (int i = 0; i < this._CartesianPoints.Count; i++)
            {
                if (point.IsEqualTo(this._CartesianPoints[i], Delta))
                {
                    return i;
                }
            }

            this._CartesianPoints.Add(point);
            return this._CartesianPoints.Count - 1;
        }

        /// <summary>
        /// get index of like vector or add and return next index
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        private int GetOrAddVector(Vector3d vec)
        {
            for (int i = 0; i < this._DirectionVectors.Count; i++)
            {
                if (vec.IsEqualTo(this._DirectionVectors[i], Delta))
                {
                    return i;
                }
            }

            this._DirectionVectors.Add(vec);
            return this._DirectionVectors.Count - 1;
        }

        /// <summary>
        /// add edge of lin
        /// </summary>
        /// <param name="lineSegment"></param>
        public void AddLine(LineSegment3d lineSegment)
        {
            var startIndex = GetOrAddPoint(lineSegment.StartPoint);
            var endIndex = GetOrAddPoint(lineSegment.EndPoint);
            var line = new StepLine(lineSegment.StartPoint,
                                    lineSegment.EndPoint,
                                    startIndex,
                                    endIndex);
            this._Edges.Add(line);
        }

        /// <summary>
        /// add edge of circle
        /// </summary>
        /// <param name="arc"></param>
        public void AddCircle(CircularArc3d arc)
        {
            var startIndex = GetOrAddPoint(arc.StartPoint);
            var endIndex = GetOrAddPoint(arc.EndPoint);
            var centerIndex = GetOrAddPoint(arc.Center);
            var circle = new StepCircle(arc.StartPoint,
                                        arc.EndPoint, arc.Center,
                                        arc.Radius, arc.Normal,
                                        arc.ReferenceVector,
                                        startIndex, endIndex, centerIndex);
            this._Edges.Add(circle);
        }

        /// <summary>
        /// add an edge of Ellipse
        /// </summary>
        /// <param name="el"></param>
        public void AddEllipse(EllipticalArc3d el)
        {
            //we add the center point
            var centerIndex = GetOrAddPoint(el.Center);
            //now create a step ellipse
            var ellipse = new StepEllipse(el.Center,
                                        el.StartPoint,
                                        el.EndPoint,
                                        el.MajorRadius,
                                        el.MinorRadius,
                                        el.MajorAxis,
                                        el.MinorAxis,
                                        el.Normal,
                                        centerIndex);
            //add it to edges
            this._Edges.Add(ellipse);
        }

        /// <summary>
        /// add edge of nurbs
        /// </summary>
        /// <param name="nurb"></param>
        public void AddNurbs(NurbCurve3d nurb)
        {
            //it is important that the controlpoints are ranked the way the nurbs are passed in
            var controlPointIndices = new List<int>();
            // Control-point indices are stored in definition order, so index k stays control point
            // k. The spline's point list depends on that order.
            foreach (Point3d controlpoint in nurb.DefinitionData.ControlPoints)
            {
                controlPointIndices.Add(GetOrAddPoint(controlpoint));
            }

            var nurbs = new StepNurbs(nurb.Degree, nurb.DefinitionData.ControlPoints, nurb.DefinitionData.Knots, controlPointIndices);
            this._Edges.Add(nurbs);
        }

        /// <summary>
        /// write close to end macros
        /// </summary>
        /// <param name="closedShellId"></param>
        public void WriteClose(StepId closedShellId)
        {
            var brepId = this.IdPool.GetNext();

            //text up next
            var solidLine = $"{brepId}=MANIFOLD_SOLID_BREP('Volumenkorper1',{closedShellId});";
            Write80(this._Sw, solidLine);
            WriteProduct(this._Sw, brepId);
            // The writer is closed here; Dispose closes it when the export stops before this.
            this._Sw.WriteLine("ENDSEC;");
            this._Sw.WriteLine("END-ISO-10303-21;");
            this._Sw.Close();
        }

        /// <summary>
        /// closes the writer if WriteClose was not reached
        /// </summary>
        public void Dispose()
        {
            this._Sw.Dispose();
        }

        /// <summary>
        /// write header, cartesian points and edges
        /// </summary>
        public void WriteStep()
        {
            // The order matters: header first, then every collected point so point ids line up
            // with point indices, then the edges that refer to those ids. Edge ids are appended in
            // the order of _Edges, so _EdgeIds[i] belongs to _Edges[i].
            WriteHeader(this._Sw);
            WriteCartesianPoints();
            WriteEdges(this._Sw);
        }

        /// <summary>
        /// write header section
        /// </summary>
        /// <param name="sw"></param>
        private void WriteHeader(StreamWriter sw)
        {
            sw.WriteLine("ISO-10303-21;");
            sw.WriteLine("HEADER;");
            sw.WriteLine("/* Generated by ATHENA");
            sw.WriteLine(" * from Sample Vendor GmbH (http://www.vendor.example )");
            sw.WriteLine(" */");
            sw.WriteLine("");

            sw.WriteLine("FILE_DESCRIPTION(");
            sw.WriteLine("/* description */ (''),");
            sw.WriteLine("/* implementation_level */ '2;1');");
            sw.WriteLine("");

            sw.WriteLine("FILE_NAME(");
            sw.WriteLine($"/* name */ '{Path.GetFileName(this.FullFileName).Replace("'", "''")}',");
            sw.WriteLine($"/* time_stamp */ '{DateTime.Now}',");
            var userName = Environment.GetEnvironmentVariable("username")?.Replace("'", "''");
            sw.WriteLine($"/* author */ ('{userName}'),");
            sw.WriteLine("/* organization */ (''),");
            sw.WriteLine("/* preprocessor_version */ '',");
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            sw.WriteLine($"/* originating_system */ 'ATHENA {version}',");
            sw.WriteLine("/* authorisation */ '');");
            sw.WriteLine("");

            sw.WriteLine("FILE_SCHEMA(('AUTOMOTIVE_DESIGN { 1 0 10303 214 3 1 1 }'));");
            sw.WriteLine("ENDSEC;");
            sw.WriteLine("");

            sw.WriteLine("DATA;");
        }

        /// <summary>
        /// writes application context and product definition data
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="shapeRepresentationId"></param>
        private void WriteInfo(StreamWriter sw, StepId shapeRepresentationId)
        {
            var appProtocolDefinition = this.IdPool.GetNext();
            var appContextId = this.IdPool.GetNext();
            var appProtocolLine = $"{appProtocolDefinition}=APPLICATION_PROTOCOL_DEFINITION('committee draft','automotive_design',1997,{appContextId});";
            Write80(sw, appProtocolLine);
            appProtocolLine = $"{appContextId}=APPLICATION_CONTEXT(";
            Write80(sw, appProtocolLine);
            appProtocolLine = "        'core data for automotive mechanical design processes'); ";
            Write80(sw, appProtocolLine);

            var shapeDefinitionRepresentationId = this.IdPool.GetNext();
            var productDefinitionShapeId = this.IdPool.GetNext();
            var productDefinitionId = this.IdPool.GetNext();
            var formId = this.IdPool.GetNext();
            var productId = this.IdPool.GetNext();
            var mechId = this.IdPool.GetNext();
            var productDefinitionContextId = this.IdPool.GetNext();
            var productTypeId = this.IdPool.GetNext();
            var productLine = $"{shapeDefinitionRepresentationId}=SHAPE_DEFINITION_REPRESENTATION({productDefinitionShapeId},{shapeRepresentationId});";
            Write80(sw, productLine);
            productLine = $"{productDefinitionShapeId}=PRODUCT_DEFINITION_SHAPE('','',{productDefinitionId});";
            Write80(sw, productLine);
            productLine = $"{productDefinitionId}=PRODUCT_DEFINITION('design','',{formId},{productDefinitionContextId});";
            Write80(sw, productLine);
            productLine = $"{formId}=PRODUCT_DEFINITION_FORMATION('','',{productId});";
            Write80(sw, productLine);
            productLine = $"{productId}=PRODUCT('xxx','xxx','',({mechId}));";
            Write80(sw, productLine);
            productLine = $"{mechId}=MECHANICAL_CONTEXT('',{appContextId},'mechanical');";
            Write80(sw, productLine);
            productLine = $"{productDefinitionContextId}=PRODUCT_DEFINITION_CONTEXT('part',{appContextId},'design');";
            Write80(sw, productLine);
            productLine = $"{productTypeId}=PRODUCT_TYPE('part',$,({productId}));";
            Write80(sw, productLine);
        }

        /// <summary>
        /// write shape representation with origin axis, representation context and units
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="manifoldId"></param>
        private void WriteProduct(StreamWriter sw, StepId manifoldId)
        {
            // The world placement is written through WriteAxis, so the origin and the X and Z
            // directions reuse ids that geometry already wrote.
            var axis = WriteAxis(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
            var shapeRepresentationId = this.IdPool.GetNext();

            var contextId = this.IdPool.GetNext();
            var sizeId = this.IdPool.GetNext();
            var planeAngleUnitId = this.IdPool.GetNext();
            var solidAngleId = this.IdPool.GetNext();
            var uncertId = this.IdPool.GetNext();

            // The representation context id and its unit ids are reserved before their lines are
            // written; STEP allows forward references.
            var productLine = $"{shapeRepresentationId}=ADVANCED_BREP_SHAPE_REPRESENTATION('',({axis},{manifoldId}),{contextId});";
            Write80(sw, productLine);

            //geometric context of dimension 3
            productLine = $"{contextId}=( GEOMETRIC_REPRESENTATION_CONTEXT(3) ";
            Write80(sw, productLine);

            productLine = $"GLOBAL_UNCERTAINTY_ASSIGNED_CONTEXT(({uncertId})) GLOBAL_UNIT_ASSIGNED_CONTEXT";
            Write80(sw, productLine);
            productLine = $"(({sizeId},{planeAngleUnitId},{solidAngleId})) REPRESENTATION_CONTEXT('Context #1',";
            Write80(sw, productLine);
            productLine = $"'3D Context with UNIT and UNCERTAINTY'));";
            Write80(sw, productLine);

            //measurement units: millimetre, radian, steradian
            productLine = $"{sizeId}=(LENGTH_UNIT() NAMED_UNIT(*) SI_UNIT(.MILLI.,.METRE.)); ";
            Write80(sw, productLine);

            productLine = $"{planeAngleUnitId}=(NAMED_UNIT(*) PLANE_ANGLE_UNIT() SI_UNIT($,.RADIAN.)); ";
            Write80(sw, productLine);
            productLine = $"{solidAngleId}=(NAMED_UNIT(*) SI_UNIT($,.STERADIAN.) SOLID_ANGLE_UNIT()); ";
            Write80(sw, productLine);
            // The length uncertainty is 1e-7 in the length unit above.
            productLine = $"{uncertId}=UNCERTAINTY_MEASURE_WITH_UNIT(LENGTH_MEASURE(1.E-07),{sizeId}, ";
            Write80(sw, productLine);
            productLine = $"'distance_accuracy_value','confusion accuracy');";
            Write80(sw, productLine);
            // The product data binds the shape representation through
            // SHAPE_DEFINITION_REPRESENTATION.
            WriteInfo(sw, shapeRepresentationId);
        }

        /// <summary>
        /// write cart point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private StepId WriteCartesianPoint(Point3d point)
        {
            var id = this.IdPool.GetNext();
            var line = $"{id}=CARTESIAN_POINT('',({Format(point.X)},{Format(point.Y)},{Format(point.Z)}));";
            Write80(this._Sw, line);
            this._CartesianPointIds.Add(id);

            return id;
        }

        /// <summary>
        /// write cart list
        /// </summary>
        private void WriteCartesianPoints()
        {
            // Points collected through AddLine, AddCircle, AddEllipse and AddNurbs are written
            // here in index order. Call this once, before any CheckAndAddPoint, or ids and indices
            // drift apart.
            foreach (var point in this._CartesianPoints)
            {
                WriteCartesianPoint(point);
            }
        }

        /// <summary>
        /// write line
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="line"></param>
        private void WriteLine(StreamWriter sw, StepLine line)
        {
            var startIndex = line.step_line_start_index;
            var endIndex = line.step_line_end_index;

            var startPoint = this._CartesianPoints[startIndex];
            var endPoint = this._CartesianPoints[endIndex];

            // compute  normal vector
            var vector = startPoint.GetVectorTo(endPoint);
            // Components smaller than 1e-8 are snapped to zero before normalising, so an almost
            // axis-parallel line reuses the exact axis direction. Example: (5, 1e-10, 0) becomes
            // (5, 0, 0) and then (1, 0, 0).
            vector = new Vector3d(Math.Abs(vector.X) < _Tolerance ? 0 : vector.X,
                                Math.Abs(vector.Y) < _Tolerance ? 0 : vector.Y,
                                Math.Abs(vector.Z) < _Tolerance ? 0 : vector.Z);

            // A zero-length line would give a zero vector here; nothing guards against it.
            var normalVector = vector.GetNormal();
            // check if vector is in list, else add it
            // get vector(or not) id
            var vectorId = CheckAndAddDirection(normalVector);

            //normalvector for line must pointing in normal
            var firstvecId = this.IdPool.GetNext();
            // The magnitude 1. is fixed; the LINE is only a carrier, and its length comes from the
            // EDGE_CURVE vertices.
            var vecsLine = $"{firstvecId}=VECTOR('',{vectorId},1.);";
            Write80(sw, vecsLine);

            // write line from start point id vector entity id
            // write line to get id
            var line3D = this.IdPool.GetNext();
            var curveLine = $"{line3D}=LINE('',{_CartesianPointIds[startIndex]},{firstvecId});";
            Write80(sw, curveLine);

            // The end point's cartesian id; WriteEdgeCurve turns it into a vertex.
            var endPointId = _CartesianPointIds[endIndex];

            // write edge curve with id of start cartesian point , end cartesian point , line id
            WriteEdgeCurve(sw, _CartesianPointIds[startIndex], endPointId, line3D);
        }

        /// <summary>
        /// write ellipse
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="ellipse"></param>
        private void WriteEllipse(StreamWriter sw, StepEllipse ellipse)
        {
            //write ellipse axis
            var ellipseAxisId = this.WriteAxis(ellipse.step_ellipse_center,
                                               ellipse.major_axis,
                                               ellipse.step_ellipse_normal);
            //add ellipse id
            var ellipseId = this.IdPool.GetNext();

            var ellipseLine = $"{ellipseId}=ELLIPSE('',{ellipseAxisId},{Format(ellipse.major_length)},{Format(ellipse.minor_length)});";
            Write80(sw, ellipseLine);

            // check for points in list, add if not present, else use like id
            var startPointId = this.CheckAndAddPoint(ellipse.GetStartpoint());
            var endPointId = this.CheckAndAddPoint(ellipse.GetEndpoint());

            // write edge curve to file 
            WriteEdgeCurve(sw, startPointId, endPointId, ellipseId);
        }

        /// <summary>
        /// write an edge of a circular arc
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="circle"></param>
        private void WriteCircle(StreamWriter sw, StepCircle circle)
        {
            // write circle axis to get id
            var circleAxisId = this.WriteAxis(circle.step_arc_center, circle.step_arc_reference, circle.step_arc_normal);
            var circleId = this.IdPool.GetNext();
            var circleLine = $"{circleId}=CIRCLE('',{circleAxisId},{Format(circle.arc_radius)});";
            Write80(sw, circleLine);

            // check for points in list ,  add if not present, else use like id
            var startPointId = this.CheckAndAddPoint(circle.step_arc_start);
            var endPointId = this.CheckAndAddPoint(circle.step_arc_end);

            // add and write edge curve
            WriteEdgeCurve(sw, startPointId, endPointId, circleId);
        }

        /// <summary>
        /// write an edge curve from point ,line or arc
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="startPointId">point id</param>
        /// <param name="endPointId">point id</param>
        /// <param name="edgeId"> curve id</param>
        private void WriteEdgeCurve(StreamWriter sw, StepId startPointId, StepId endPointId, StepId edgeId)
        {
            var startVertexId = CheckAndAddVertex(startPointId);
            var endVertexId = CheckAndAddVertex(endPointId);

            var edgeCurveId = this.IdPool.GetNext();
            // The same_sense flag is always .T., so each curve runs from start vertex to end
            // vertex. Reversal is expressed only through ORIENTED_EDGE.
            var edgeCurveLine = $"{edgeCurveId}=EDGE_CURVE('',{startVertexId},{endVertexId},{edgeId},{step_True});";
            Write80(sw, edgeCurveLine);
            // _EdgeIds grows by one per edge written, keeping it index-aligned with _Edges for the
            // oriented-edge writers.
            this._EdgeIds.Add(edgeCurveId);
        }

        /// <summary>
        /// write an edge curve which is a nurbs, a special spline with parameters knots
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="nurb"></param>
        private void WriteNurb(StreamWriter sw, StepNurbs nurb)
        {
            var cpList = new List<StepId>();
            foreach (Point3d cp in nurb.Control_points)
            {
                //get or add 
                var cpId = CheckAndAddPoint(cp);
                //put into buffer
                cpList.Add(cpId);
            }

            var curveId = this.IdPool.GetNext();
            var line = new StringBuilder();
            line.Append($"{curveId}={step_nurb}('',{nurb.Degree},(");
            line.Append($"{cpList.First()}");
            foreach (var id in cpList.Skip(1))
            {
                line.Append($",{id}");
            }

            // The two .F. flags write the spline as open and not self-intersecting.
            line.Append($"),{step_Spline_Form},.F.,.F.,(");
            // KnotUseCount and KnotValues must be non-empty and parallel, giving multiplicity and
            // distinct value per entry; First() throws on an empty list.
            line.Append($"{nurb.KnotUseCount.First()}");
            foreach (var count in nurb.KnotUseCount.Skip(1))
            {
                line.Append($",{count}");
            }

            line.Append($"),(");
            line.Append($"{Format(nurb.KnotValues.First())}");
            foreach (var value in nurb.KnotValues.Skip(1))
            {
                line.Append("," + Format(value));
            }

            line.Append($"),{step_Knot_Specification});");
            Write80(sw, line.ToString());

            // The edge vertices are the first and last control points. This matches the curve ends
            // only for clamped splines.
            var startPointId = cpList.First();
            var endPointId = cpList.Last();

            //write edge curve: first cp -> last cp
            WriteEdgeCurve(sw, startPointId, endPointId, curveId);
        }

        /// <summary>
        /// write a line but end with a comma before 80 chars
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="content"></param>
        public static void Write80(StreamWriter sw, string content)
        {
            // Splits a record into physical lines of at most 78 characters, breaking only just
            // after a comma so no token is cut. A chunk without any comma in its first 78
            // characters has position -1, so an empty line is written and content is unchanged;
            // the loop then repeats with the same content.
            while (content.Length > 0)
            {
                // Strings of 78 characters or fewer are written whole and end the loop; this is
                // the only exit for non-empty input.
                if (content.Length <= 78)
                {
                    sw.WriteLine(content);
                    return;
                }

                var str = content.Substring(0, 78);
                var position = str.LastIndexOf(',');
                // The cut is taken from content, not from the 78-character window, so the written
                // line ends with the comma and the rest starts right after it. Example: a comma at
                // index 70 writes 71 characters and keeps the remainder.
                str = content.Substring(0, position + 1);
                content = content.Substring(position + 1);

                sw.WriteLine(str);
            }
        }

        /// <summary>
        /// edges are written after points
        /// </summary>
        /// <param name="sw"></param>
        private void WriteEdges(StreamWriter sw)
        {
            // write all edges of each type
            foreach (var edge in this._Edges)
            {
                switch (edge)
                {
                    case StepLine line:
                        WriteLine(sw, line);
                        break;

                    case StepCircle circ:
                        WriteCircle(sw, circ);
                        break;

                    case StepEllipse elli:
                        WriteEllipse(sw, elli);
                        break;

                    case StepNurbs nurb:
                        WriteNurb(sw, nurb);
                        break;
                }
            }
        }

        #endregion methods
    }
}
