/*
 * Tests the exports and the import that go through the STEP and IFC file formats, and the project
 * export around them. STEP output is parsed by ReadRecords and IFC output by Read into maps of
 * record id to (type name, parameters), and both fail on any reference to an undefined record.
 * StepExportTests also supplies ActiveDatabase and the hand-built HalfCylinder and HoledPlate
 * solids, which the IFC export and import tests reuse, and BimExportTests reuses the IFC reader.
 * The IFC tests prepare their input as *IFC_OBJECTS* and *IFC_PROJECT* configuration or as nodes
 * under BUILD_PROJECT, and their Dispose methods clear that configuration. Every class is in the
 * Host collection, so xUnit runs them one after another against the shared host state.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.BoundaryRepresentation;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using RalvoNor.Commands;
    using Xunit;
    using Face = Autodesk.AutoCAD.BoundaryRepresentation.Face;

    /// <summary>STEP export of solids.</summary>
    [Collection("Host")]
    public class StepExportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "steptest_" + Guid.NewGuid().ToString("N"));

        public StepExportTests()
        {
            Directory.CreateDirectory(_Dir);
        }

        public void Dispose()
        {
            // An IOException while removing the folder is swallowed, so a file still held open
            // cannot fail a test that has already passed.
            try
            {
                Directory.Delete(_Dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Shared with the other test classes. It adds a document only when none is active, so
        /// solids of different tests can end up in the same database.
        /// </summary>
        internal static Database ActiveDatabase()
        {
            var manager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (manager.MdiActiveDocument == null)
            {
                manager.Add("Drawing1.dwg");
            }
            return manager.MdiActiveDocument.Database;
        }

        private static ObjectId Add(DBObject obj) => ActiveDatabase().AddDBObject(obj);

        /// <summary>The records of the DATA section: id to (name, parameters).</summary>
        private static Dictionary<string, KeyValuePair<string, string>> ReadRecords(string path, out string header)
        {
            // The header is everything before the first "DATA;", and the body starts after its
            // five characters.
            string text = File.ReadAllText(path);
            int data = text.IndexOf("DATA;", StringComparison.Ordinal);
            header = text.Substring(0, data);
            string body = text.Substring(data + 5);
            // Line ends are normalised before the check, so the file may use CRLF or LF.
            Assert.EndsWith("ENDSEC;\nEND-ISO-10303-21;", body.Replace("\r\n", "\n").TrimEnd());
            // Once the closing ENDSEC is cut off and line breaks removed, records wrapped over
            // several lines are joined again before the split on ';'.
            body = body.Substring(0, body.LastIndexOf("ENDSEC;", StringComparison.Ordinal)).Replace("\r", "").Replace("\n", "");
            var records = new Dictionary<string, KeyValuePair<string, string>>();
            foreach (string record in body.Split(';').Select(r => r.Trim()).Where(r => r.Length > 0))
            {
                // The optional '(' admits complex entities. For example,
                // "#12=CARTESIAN_POINT('',(0.0,0.0,0.0))" gives "#12", "CARTESIAN_POINT" and
                // "('',(0.0,0.0,0.0))".
                var m = Regex.Match(record, @"^(#\d+)=\s*\(?\s*([A-Z_0-9]+)(.*)$");
                Assert.True(m.Success, record);
                // Dictionary.Add throws on a repeated key, so a duplicate record id fails the test
                // here.
                records.Add(m.Groups[1].Value, new KeyValuePair<string, string>(m.Groups[2].Value, m.Groups[3].Value));
            }
            // every reference points to a record of the file
            foreach (Match reference in Regex.Matches(body, @"#\d+"))
            {
                Assert.True(records.ContainsKey(reference.Value), "undefined " + reference.Value);
            }
            return records;
        }

        private static int Count(Dictionary<string, KeyValuePair<string, string>> records, string name) => records.Values.Count(r => r.Key == name);

        /// <summary>
        /// Takes the .T. or .F. just before a record's closing parenthesis, for example ".T." from
        /// "('',*,*,#20,.T.)". A record without one yields an empty string.
        /// </summary>
        private static List<string> Flags(Dictionary<string, KeyValuePair<string, string>> records, string name) =>
            records.Values.Where(r => r.Key == name).Select(r => Regex.Match(r.Value, @"(\.[TF]\.)\)$").Groups[1].Value).ToList();

        [Fact]
        public void BoxIsWrittenAsAClosedShellOfSixPlanarFaces()
        {
            var box = new Solid3d();
            // CreateBox centres the box on the origin, so its corners lie at ±5, ±10 and ±15.
            box.CreateBox(10, 20, 30);
            box.TransformBy(Matrix3d.Displacement(new Vector3d(1000, 0, 0)));
            string path = Path.Combine(_Dir, "box.stp");

            // ExportStepSolid gives 1 when it writes the file.
            Assert.Equal(1, new StepExportCmd().ExportStepSolid(Add(box), path));

            string header;
            var records = ReadRecords(path, out header);
            Assert.StartsWith("ISO-10303-21;", header);
            Assert.Contains("FILE_SCHEMA(('AUTOMOTIVE_DESIGN { 1 0 10303 214 3 1 1 }'));", header);
            Assert.Contains("'box.stp'", header);
            // 8 corners where the box was moved to, and the world origin
            Assert.Equal(9, Count(records, "CARTESIAN_POINT"));
            // The lowest corner after the move: 1000 − 10/2 = 995, −20/2 = −10, −30/2 = −15.
            Assert.Contains(records.Values, r => r.Key == "CARTESIAN_POINT" && r.Value == "('',(995.0,-10.0,-15.0))");
            // A box has 12 edges, 8 vertices and 6 faces. The 7 axis placements are one for each
            // of the 6 planes and one more.
            Assert.Equal(12, Count(records, "LINE"));
            Assert.Equal(12, Count(records, "EDGE_CURVE"));
            Assert.Equal(8, Count(records, "VERTEX_POINT"));
            Assert.Equal(6, Count(records, "EDGE_LOOP"));
            Assert.Equal(6, Count(records, "FACE_OUTER_BOUND"));
            Assert.Equal(6, Count(records, "PLANE"));
            Assert.Equal(7, Count(records, "AXIS2_PLACEMENT_3D"));
            Assert.Equal(1, Count(records, "CLOSED_SHELL"));
            Assert.Equal(1, Count(records, "MANIFOLD_SOLID_BREP"));
            // each edge is walked once forward and once backward; every loop runs
            // counter-clockwise about the outward normal, so every face has the plane's sense
            var edges = Flags(records, "ORIENTED_EDGE");
            // Six loops of four edges give 24 oriented edges, split evenly between the two senses.
            Assert.Equal(12, edges.Count(f => f == ".T."));
            Assert.Equal(12, edges.Count(f => f == ".F."));
            Assert.All(Flags(records, "ADVANCED_FACE"), f => Assert.Equal(".T.", f));
            Assert.All(Flags(records, "FACE_OUTER_BOUND"), f => Assert.Equal(".T.", f));
            // the product has id, name, description and its contexts
            var product = records.Values.Single(r => r.Key == "PRODUCT").Value;
            // Id and name are both 'xxx', the description is empty, and one context is referenced.
            Assert.Matches(@"^\('xxx','xxx','',\(#\d+\)\)$", product);
        }

        /// <summary>
        /// Half a cylinder (radius 5, height 10, y &gt;= 0) as a user builds it: caps of an arc and a line,
        /// the round face of two arcs and two lines, its reference axis towards the face; each loop runs
        /// counter-clockwise about the outward normal, its first edge towards the second.
        /// </summary>
        internal static Solid3d HalfCylinder()
        {
            // a0 and b0 are the ends of the diameter at z = 0, and a1 and b1 at z = 10.
            Point3d a0 = new Point3d(5, 0, 0), b0 = new Point3d(-5, 0, 0), a1 = new Point3d(5, 0, 10), b1 = new Point3d(-5, 0, 10);
            // The bottom arc turns about −Z, so from −X it sweeps through (0, 5, 0) and runs from
            // b0 to a0. The bottom line then closes the cap from a0 back to b0.
            var bottomArc = new Edge(new CircularArc3d(Point3d.Origin, -Vector3d.ZAxis, -Vector3d.XAxis, 5, 0, Math.PI));
            // The top arc turns about +Z from +X and runs from a1 through (0, 5, 10) to b1, and
            // topLine closes it from b1 to a1.
            var topArc = new Edge(new CircularArc3d(new Point3d(0, 0, 10), Vector3d.ZAxis, Vector3d.XAxis, 5, 0, Math.PI));
            Edge bottomLine = new Edge(new LineSegment3d(a0, b0)), topLine = new Edge(new LineSegment3d(b1, a1));
            Edge sideA = new Edge(new LineSegment3d(a0, a1)), sideB = new Edge(new LineSegment3d(b0, b1));
            var solid = new Solid3d();
            // Each edge object is shared by two faces and keeps one direction, so a loop may walk
            // it backwards. The round face walks bottomArc from a0 to b0 to meet sideB at b0, then
            // topArc from b1 to a1 and sideA from a1 down to a0.
            solid.SetBoundary(new[]
            {
                new Face(new Plane(Point3d.Origin, -Vector3d.ZAxis), false, new BoundaryLoop(LoopType.LoopExterior, bottomArc, bottomLine)),
                new Face(new Plane(new Point3d(0, 0, 10), Vector3d.ZAxis), false, new BoundaryLoop(LoopType.LoopExterior, topArc, topLine)),
                new Face(new Cylinder(5, Point3d.Origin, Vector3d.ZAxis, Vector3d.YAxis, true), false, new BoundaryLoop(LoopType.LoopExterior, bottomArc, sideB, topArc, sideA)),
                new Face(new Plane(Point3d.Origin, -Vector3d.YAxis), false, new BoundaryLoop(LoopType.LoopExterior, bottomLine, sideA, topLine, sideB)),
            });
            return solid;
        }

        /// <summary>A 10 x 10 x 1 plate with a square hole 4 x 4 through it: planar faces, the hole an inner loop of the top and the bottom.</summary>
        internal static Solid3d HoledPlate()
        {
            // corners: bottom outer 0-3, bottom hole 4-7, top outer 8-11, top hole 12-15, counter-clockwise seen from above
            var p = new List<Point3d>();
            foreach (double z in new[] { 0.0, 1.0 })
            {
                foreach (double s in new[] { 5.0, 2.0 })
                {
                    p.AddRange(new[] { new Point3d(-s, -s, z), new Point3d(s, -s, z), new Point3d(s, s, z), new Point3d(-s, s, z) });
                }
            }
            var edges = new Dictionary<int, Edge>();
            // Both faces that meet at an edge must hold the same Edge object. The key is the same
            // in both directions because every corner index is below 16: (8, 9) and (9, 8) both
            // give 8 * 16 + 9 = 137.
            Edge Shared(int a, int b)
            {
                int key = Math.Min(a, b) * 16 + Math.Max(a, b);
                if (!edges.ContainsKey(key))
                {
                    edges.Add(key, new Edge(new LineSegment3d(p[a], p[b])));
                }
                return edges[key];
            }
            // the outer loop counter-clockwise about the outward normal, the hole clockwise
            Face PlaneFace(Vector3d normal, params int[][] loops) => new Face(new Plane(p[loops[0][0]], normal), false,
                loops.Select((c, k) => new BoundaryLoop(k == 0 ? LoopType.LoopExterior : LoopType.LoopInterior, c.Select((a, i) => Shared(a, c[(i + 1) % c.Length])).ToArray())).ToArray());
            // The top (+Z) runs its outer corners 8 to 11 counter-clockwise from above and the
            // hole backwards. The bottom (−Z) reverses both orders, so each loop turns correctly
            // about its own normal.
            var faces = new List<Face> { PlaneFace(Vector3d.ZAxis, new[] { 8, 9, 10, 11 }, new[] { 15, 14, 13, 12 }), PlaneFace(-Vector3d.ZAxis, new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }) };
            // These are the outward normals of the outer walls, one for each side from corner i to
            // corner i + 1. For example, corners 0 and 1 lie at y = −5, so that wall faces −Y.
            Vector3d[] sides = { -Vector3d.YAxis, Vector3d.XAxis, Vector3d.YAxis, -Vector3d.XAxis };
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                faces.Add(PlaneFace(sides[i], new[] { i, j, 8 + j, 8 + i }));
                // A hole wall faces into the hole, opposite to the outer wall on the same side,
                // and runs its corners the other way. For i = 0 the loop is 5, 4, 12, 13 at y = −2
                // with normal +Y. With the 8 walls the plate has 10 faces.
                faces.Add(PlaneFace(-sides[i], new[] { 4 + j, 4 + i, 12 + i, 12 + j }));
            }
            var plate = new Solid3d();
            plate.SetBoundary(faces);
            return plate;
        }

        private static List<string> Refs(string value) => Regex.Matches(value, @"#\d+").Cast<Match>().Select(m => m.Value).ToList();

        /// <summary>
        /// Reads the last inner parenthesis group of a point or direction record, for example
        /// "('',(995.0,-10.0,-15.0))" gives (995, −10, −15), parsed with the invariant culture.
        /// </summary>
        private static Vector3d Coordinates(string value) => new Vector3d(Regex.Match(value, @"\(([^()]*)\)\)$").Groups[1].Value.Split(',').Select(c => double.Parse(c, System.Globalization.CultureInfo.InvariantCulture)).ToArray());

        /// <summary>
        /// The file's shell is closed and faces outward: each edge is walked once each way by the loops
        /// (an oriented edge's sense and its bound's together); each plane, its sense applied, faces away
        /// from the point inside; each round face takes its surface's normal (away from the axis).
        /// </summary>
        private static void AssertClosedShellFacingOutward(string path, Point3d inside)
        {
            string header;
            var records = ReadRecords(path, out header);
            var uses = new Dictionary<string, List<bool>>();
            // The last reference of an advanced face is its surface, and every reference before it
            // is a bound.
            foreach (string face in records.Values.Where(r => r.Key == "ADVANCED_FACE").Select(r => r.Value))
            {
                List<string> refs = Refs(face);
                var surface = records[refs.Last()];
                if (surface.Key == "PLANE")
                {
                    // The plane's first reference is its axis placement. The placement's first
                    // reference is the location and the second is the axis direction, which is
                    // negated for a face of sense .F.
                    List<string> axis = Refs(records[Refs(surface.Value)[0]].Value);
                    Vector3d normal = Coordinates(records[axis[1]].Value) * (face.EndsWith(".T.)") ? 1 : -1);
                    // The location must lie on the normal's side away from the inside point. This
                    // holds only for planes that do not pass through that point.
                    Assert.True((Coordinates(records[axis[0]].Value).GetAsPoint() - inside).DotProduct(normal) > 0, face);
                }
                else
                {
                    Assert.EndsWith(".T.)", face);
                }
                foreach (string bound in refs.Take(refs.Count - 1).Select(b => records[b].Value))
                {
                    // The first reference of a bound is its loop, and the loop lists the oriented
                    // edges. The first reference of an oriented edge is the edge curve they share.
                    foreach (string edge in Refs(records[Refs(bound)[0]].Value).Select(e => records[e].Value))
                    {
                        string curve = Refs(edge)[0];
                        if (!uses.ContainsKey(curve))
                        {
                            uses.Add(curve, new List<bool>());
                        }
                        // The direction an edge is walked is its own sense combined with its
                        // bound's. For example, .T. under .T. counts as true, and .F. under .T. as
                        // false.
                        uses[curve].Add(edge.EndsWith(".T.)") == bound.EndsWith(".T.)"));
                    }
                }
            }
            Assert.NotEmpty(uses);
            // Sorted, each edge's uses must be exactly {false, true}: two uses, one each way. An
            // edge used once or twice the same way fails.
            Assert.All(uses.Values, u => Assert.Equal(new[] { false, true }, u.OrderBy(b => b)));
        }

        [Fact]
        public void RoundSolidsAreWrittenAsClosedShellsFacingOutward()
        {
            var cylinder = new Solid3d();
            // Height 10 and radius 5 at both ends give a cylinder; a top radius of 0 gives a cone
            // 12 high. The frustum is centred on the origin, so the cone runs from z = −6 to its
            // tip at z = 6.
            cylinder.CreateFrustum(10, 5, 5, 5);
            var cone = new Solid3d();
            cone.CreateFrustum(12, 7, 7, 0);
            string cylinderPath = Path.Combine(_Dir, "cyl.stp"), conePath = Path.Combine(_Dir, "cone.stp"), halfPath = Path.Combine(_Dir, "half.stp");

            Assert.Equal(1, new StepExportCmd().ExportStepSolid(Add(cylinder), cylinderPath));
            Assert.Equal(1, new StepExportCmd().ExportStepSolid(Add(cone), conePath));
            Assert.Equal(1, new StepExportCmd().ExportStepSolid(Add(HalfCylinder()), halfPath));

            string header;
            var records = ReadRecords(cylinderPath, out header);
            // The two circles are the rims of the top and bottom caps, each a single closed edge.
            Assert.Equal(2, Count(records, "CIRCLE"));
            Assert.Equal(2, Count(records, "EDGE_CURVE"));
            Assert.Equal(1, Count(records, "FACE_BOUND"));
            Assert.Contains(records.Values, r => r.Key == "CYLINDRICAL_SURFACE" && r.Value.EndsWith(",5.0)"));
            AssertClosedShellFacingOutward(cylinderPath, Point3d.Origin);
            // the cone from its tip (z = 6), narrowing towards it
            records = ReadRecords(conePath, out header);
            string conical = records.Values.Single(r => r.Key == "CONICAL_SURFACE").Value;
            // The surface ends with radius 0.0 at its tip and the semi-angle atan(7 / 12) ≈ 0.528
            // radians.
            Assert.Matches(@",0\.0,0\.528\d*\)$", conical);
            // The location of the cone's axis placement is its tip at z = 6.
            Assert.Equal(new Vector3d(0, 0, 6), Coordinates(records[Refs(records[Refs(conical)[0]].Value)[0]].Value));
            AssertClosedShellFacingOutward(conePath, Point3d.Origin);
            // loops of arcs and lines turn with their arcs
            AssertClosedShellFacingOutward(halfPath, new Point3d(0, 2, 5));
        }

        [Fact]
        public void OnlySolidsWithSupportedEdgesAndFacesAreExported()
        {
            var cmd = new StepExportCmd();
            string path = Path.Combine(_Dir, "x.stp");

            // not a solid: nothing is written
            Assert.Equal(0, cmd.ExportStepSolid(Add(new DBObject()), path));
            Assert.False(File.Exists(path));

            // an edge on a curve the exporter does not know cannot be found again for its loop
            var odd = new Solid3d();
            // A face whose plane and loop cannot be matched up makes the export throw
            // ArgumentOutOfRangeException.
            odd.SetBoundary(new[] { new Face(new Plane(), true, new BoundaryLoop(LoopType.LoopExterior, new Edge(new OtherCurve()))) });
            Assert.Throws<ArgumentOutOfRangeException>(() => cmd.ExportStepSolid(Add(odd), Path.Combine(_Dir, "odd.stp")));

            // a solid without faces gives an empty shell, which cannot be written
            Assert.Throws<InvalidOperationException>(() => cmd.ExportStepSolid(Add(new Solid3d()), Path.Combine(_Dir, "empty.stp")));
        }

        /// <summary>
        /// A curve type with no members of its own, which the exporter does not handle.
        /// </summary>
        private class OtherCurve : Curve3d
        {
        }
    }
}

namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Ath_CSharp.Models.BimExport;
    using Autodesk.AutoCAD.DatabaseServices;
    using Cpl_Net;
    using RalvoNor.Model.Ifc;
    using Xunit;
    using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;

    /// <summary>IFC export of the objects the engine mapped (configuration *IFC_OBJECTS*).</summary>
    [Collection("Host")]
    public class IfcExportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "ifctest_" + Guid.NewGuid().ToString("N"));

        public IfcExportTests()
        {
            Directory.CreateDirectory(_Dir);
            var box = new Solid3d();
            // CreateBox centres the cube on the origin, so it spans −5 to 5 on each axis.
            box.CreateBox(10, 10, 10);
            Ename boxName = new Ename(StepExportTests.ActiveDatabase().AddDBObject(box));

            // an element with a bar of two boxes side by side (two placements of one solid), and a panel
            Main.cfgSet(new object[] { "*IFC_PROJECT*", "NAME" }, "Hall");
            // E1 is the element, B1 a bar inside it with attributes, one red solid and two
            // placements, and P1 a panel with no parent and no solid.
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "E1", "NAME" }, "Element 1");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "E1", "TYPE" }, "ELEM");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "NAME" }, "Bar 1");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "TYPE" }, "BAR");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "PARENT" }, "E1");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "ATTR", "Fire" }, "F30");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "ATTR", "Maker" }, "Smith's");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "SOLIDS", 0, "ENAME" }, boxName);
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "SOLIDS", 0, "COLOR", "R" }, 255);
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "SOLIDS", 0, "COLOR", "G" }, 0);
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "SOLIDS", 0, "COLOR", "B" }, 0);
            // Each matrix is 16 values in rows, with the translation in the fourth column. The
            // second matrix moves the box by 10 along X, next to the first.
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "MATRIX", 0 }, new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "B1", "MATRIX", 1 }, new double[] { 1, 0, 0, 10, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "P1", "NAME" }, "Panel 1");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "P1", "TYPE" }, "PANEL");
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "P1", "ATTR", "Fire" }, "F90");
        }

        public void Dispose()
        {
            Main.cfgSet("*IFC_OBJECTS*", null);
            Main.cfgSet("*IFC_PROJECT*", null);
            Directory.Delete(_Dir, true);
        }

        /// <summary>The records of the file: type name and parameters, by id.</summary>
        internal static Dictionary<string, KeyValuePair<string, string>> Read(string path)
        {
            string text = File.ReadAllText(path);
            // The header must name the IFC2X3 schema, and the file must end with the closing line.
            Assert.StartsWith("ISO-10303-21;", text);
            Assert.Contains("FILE_SCHEMA(('IFC2X3'));", text);
            Assert.EndsWith("END-ISO-10303-21;", text.TrimEnd());
            var records = new Dictionary<string, KeyValuePair<string, string>>();
            // Each record has to sit on a single line. The greedy group keeps nested parentheses,
            // so "#5=IFCCARTESIANPOINT((15.,5.,-5.));" gives "(15.,5.,-5.)".
            foreach (Match m in Regex.Matches(text, @"^(#\d+)=([A-Z0-9]+)\((.*)\);$", RegexOptions.Multiline))
            {
                records.Add(m.Groups[1].Value, new KeyValuePair<string, string>(m.Groups[2].Value, m.Groups[3].Value));
            }
            // Only references from the DATA section onwards are checked.
            foreach (Match reference in Regex.Matches(text.Substring(text.IndexOf("DATA;", StringComparison.Ordinal)), @"#\d+"))
            {
                Assert.True(records.ContainsKey(reference.Value), "undefined " + reference.Value);
            }
            return records;
        }

        internal static List<string> Of(Dictionary<string, KeyValuePair<string, string>> records, string type) =>
            records.Values.Where(r => r.Key == type).Select(r => r.Value).ToList();

        [Fact]
        public void SelectedItemsAreWrittenWithSharedPointsColoursAndTheUsersAttributes()
        {
            var exporter = new Exporter();
            // ExportBim builds the project from the configuration, with its items in the order E1,
            // B1, P1.
            BimProject project = exporter.ExportBim();
            Assert.Equal("Hall", project.Name);
            Assert.Equal(new[] { "E1", "B1", "P1" }, project.Items.Select(i => i.ItemNumber));
            Assert.Equal("F30", project.Items[1].Attributes["Fire"]);

            // the user changes the bar's attributes in the dialog
            BimItem bar = project.Items[1];
            bar.Attributes["Fire"] = "F60";
            // The edited attributes are handed back before writing, so the file must carry F60
            // instead of the configured F30.
            exporter.setAttributes(new List<BimItem> { bar });
            string path = Path.Combine(_Dir, "hall.ifc");
            // Only E1 is selected; its child B1 comes along, while P1 is left out, so no plate
            // appears.
            exporter.ExportBimRevit(path, new List<string> { "E1" }, true, false);

            var records = Read(path);
            // The third field of IFCPROJECT, after GlobalId and owner history, is the project's
            // name.
            Assert.Equal("'Hall'", Of(records, "IFCPROJECT").Single().Split(',')[2]);
            var assembly = Of(records, "IFCELEMENTASSEMBLY").Single();
            Assert.Contains("'Element 1'", assembly);
            var member = Of(records, "IFCMEMBER").Single();
            Assert.Contains("'Bar 1'", member);
            Assert.EndsWith(",'B1'", member);
            Assert.Empty(Of(records, "IFCPLATE"));
            // the bar is a part of the element
            Assert.Equal(4, Of(records, "IFCRELAGGREGATES").Count);

            // two placements of a box of 8 corners share a side of 4 corners; the origin once
            var points = Of(records, "IFCCARTESIANPOINT");
            // Each box has 8 corners, and the two placements share the 4 corners of the side at x
            // = 5. That gives 8 + 8 − 4 = 12 points, plus the origin, 13 in all.
            Assert.Equal(13, points.Count);
            Assert.Equal(points.Count, points.Distinct().Count());
            // A corner of the moved box: 5 + 10 = 15 in x.
            Assert.Contains("(15.,5.,-5.)", points);
            // One brep for each placement, each with the box's 6 faces.
            Assert.Equal(2, Of(records, "IFCFACETEDBREP").Count);
            Assert.Equal(12, Of(records, "IFCFACE").Count);
            // one colour for both, red
            Assert.Equal(new[] { "$,1.,0.,0." }, Of(records, "IFCCOLOURRGB"));
            Assert.Equal(2, Of(records, "IFCSTYLEDITEM").Count);

            // attributes as properties: the user's value, text escaped
            var properties = Of(records, "IFCPROPERTYSINGLEVALUE");
            // Both properties are in one property set, Fire then Maker. The quote inside Smith's
            // is doubled, as STEP strings require.
            Assert.Equal(new[] { "'Fire',$,IFCLABEL('F60'),$", "'Maker',$,IFCLABEL('Smith''s'),$" }, properties);
            Assert.Single(Of(records, "IFCRELDEFINESBYPROPERTIES"));
            var elementsInStorey = Of(records, "IFCRELCONTAINEDINSPATIALSTRUCTURE").Single();
            // The first field is a 22-character IFC GlobalId. The list of contained elements and
            // the storey follow the two empty fields.
            Assert.Matches(@"^'[0-9A-Za-z_$]{22}',#\d+,\$,\$,\(#\d+\),#\d+$", elementsInStorey);
        }

        [Fact]
        public void FamilyGathersTheItemsWithoutAttributes()
        {
            string family = Path.Combine(_Dir, "Door.ifc");
            // Written as a family: B1 and P1 are selected and no attributes are written.
            new Exporter().ExportBimRevit(family, new List<string> { "B1", "P1" }, false, true);

            var records = Read(family);
            // The assembly takes its name from the file name without its extension.
            Assert.Contains("'Door'", Of(records, "IFCELEMENTASSEMBLY").Single());
            Assert.Single(Of(records, "IFCMEMBER"));
            Assert.Single(Of(records, "IFCPLATE"));
            Assert.Empty(Of(records, "IFCPROPERTYSET"));
        }

        [Fact]
        public void RoundSolidsAreWrittenAsClosedShellsWithEveryEdgeWalkedBothWays()
        {
            var cylinder = new Solid3d();
            cylinder.CreateFrustum(10, 5, 5, 5);
            var cone = new Solid3d();
            cone.CreateFrustum(10, 5, 5, 0);
            // No colours are given, so no styled items are written.
            var solids = new List<KeyValuePair<Color, Ename>>
            {
                new KeyValuePair<Color, Ename>(null, new Ename(StepExportTests.ActiveDatabase().AddDBObject(cylinder))),
                new KeyValuePair<Color, Ename>(null, new Ename(StepExportTests.ActiveDatabase().AddDBObject(cone))),
                new KeyValuePair<Color, Ename>(null, new Ename(StepExportTests.ActiveDatabase().AddDBObject(StepExportTests.HalfCylinder()))),
            };
            string path = Path.Combine(_Dir, "round.ifc");
            // No placement matrices are given, yet each of the three solids still yields one
            // closed shell.
            new Exporter().Write(path, new List<ExportObject> { new ExportObject("Round", ExportObjectType.SOLID, new Dictionary<string, string>(), solids, new List<Matrix3d>()) }, false, false, "P");

            var records = Read(path);
            // caps of 16 corners and a band of 16 quadrilaterals; a base and a fan of 16 triangles;
            // half a cylinder: two caps, its flat side and 8 quadrilaterals between its arcs
            var shells = Of(records, "IFCCLOSEDSHELL");
            // Counting '#' in each shell counts its faces. The cylinder has 2 caps and 16 sides
            // (18), the cone a base and 16 triangles (17), and the half cylinder 2 caps, 1 flat
            // side and 8 sides (11).
            Assert.Equal(new[] { 18, 17, 11 }, shells.Select(s => Regex.Matches(s, "#").Count));
            Assert.Empty(Of(records, "IFCSTYLEDITEM"));
            var volumes = new List<double>();
            foreach (string shell in shells)
            {
                // in a closed shell whose faces all turn the same way, each edge is walked once in each direction
                var edges = new List<string>();
                double volume = 0;
                foreach (Match face in Regex.Matches(shell, @"#\d+"))
                {
                    // Face to bound to loop to points, each time through the first reference.
                    string bound = Regex.Match(records[face.Value].Value, @"#\d+").Value;
                    string loop = Regex.Match(records[bound].Value, @"#\d+").Value;
                    List<string> points = Regex.Matches(records[loop].Value, @"#\d+").Cast<Match>().Select(m => m.Value).ToList();
                    List<Vector3d> corners = points.Select(p => new Vector3d(records[p].Value.Trim('(', ')').Split(',').Select(c => double.Parse(c, System.Globalization.CultureInfo.InvariantCulture)).ToArray())).ToList();
                    // every face is planar
                    Vector3d normal = (corners[1] - corners[0]).CrossProduct(corners[2] - corners[0]).GetNormal();
                    Assert.All(corners, c => Assert.Equal(0, (c - corners[0]).DotProduct(normal), 9));
                    for (int i = 0; i < points.Count; i++)
                    {
                        edges.Add(points[i] + ">" + points[(i + 1) % points.Count]);
                        // Each term is the signed volume of a tetrahedron from the origin, fanned
                        // out from corner 0. The terms that include corner 0 twice are zero.
                        // Summed over all faces, the total is the enclosed volume, positive only
                        // when the faces turn outward.
                        volume += corners[0].DotProduct(corners[i].CrossProduct(corners[(i + 1) % points.Count])) / 6;
                    }
                }
                volumes.Add(volume);
                // No directed edge may appear twice, and every edge must also be walked in
                // reverse, so the shell is closed.
                Assert.Equal(edges.Count, edges.Distinct().Count());
                Assert.All(edges, e => Assert.Contains(e.Split('>')[1] + ">" + e.Split('>')[0], edges));
            }
            // the polygons' volumes, the faces turned outward
            Assert.Equal(new[] { 765.37, 255.12, 382.68 }, volumes.Select(v => Math.Round(v, 2)));
        }
    }
}

namespace Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Cpl_Net;
    using RalvoNor.Commands;
    using Xunit;

    /// <summary>Export of the drawing's building projects, and the list of the invalid ones.</summary>
    [Collection("Host")]
    public class ProjectExportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "projtest_" + Guid.NewGuid().ToString("N"));
        private readonly Document _Doc;

        public ProjectExportTests()
        {
            Directory.CreateDirectory(_Dir);
            // Each test gets its own new document, closed again in Dispose.
            _Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("projects.dwg");

            // Hall: a wall with a window; Shed: its door has been erased from the drawing
            AddProject("Hall", new object[] { "1", "Wall", AddObject(false) }, new object[] { "1/1", "Window", AddObject(false) });
            AddProject("Shed", new object[] { "7", "Door", AddObject(true) });
        }

        public void Dispose()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Close(_Doc);
            Directory.Delete(_Dir, true);
        }

        private Ename AddObject(bool erased)
        {
            var obj = new DBObject();
            ObjectId id = _Doc.Database.AddDBObject(obj);
            if (erased)
            {
                // The object stays in the database but is erased, so its Ename still exists.
                obj.Erase();
            }
            return new Ename(id);
        }

        private static void AddProject(string name, object[] item, object[] subItem = null)
        {
            Ename id = null;
            // With true, the record under BUILD_PROJECT and the project name is created, and its
            // id is returned through id.
            Assert.True(Main.dictXRec(ref id, new[] { "BUILD_PROJECT", name }, true));
            // The node is opened for read and write, and the ITEMS tree is filled before close
            // writes it back.
            DtaFilePointer fp = DtaFilePointer.open(DtaType.NODE, DtaFilePointer.kReadWrite, id);
            fp.set("NAME", name);
            fp.set(new object[] { "ITEMS", item[0], "NAME" }, item[1]);
            fp.set(new object[] { "ITEMS", item[0], "ENAME" }, item[2]);
            if (subItem != null)
            {
                fp.set(new object[] { "ITEMS", item[0], "ITEMS", subItem[0], "NAME" }, subItem[1]);
                fp.set(new object[] { "ITEMS", item[0], "ITEMS", subItem[0], "ENAME" }, subItem[2]);
            }
            DtaFilePointer.close(ref fp);
        }

        [Fact]
        public void OnlyValidProjectsAreExportedAndTheInvalidOnesAreListed()
        {
            var cmd = new ProjectExportCmd { ExportPath = _Dir, FilePrefix = "P" };
            // Run gives 0 even though one of the two projects is skipped.
            Assert.Equal(0, cmd.Run(""));

            // The file is named from the prefix, an underscore and the project name.
            string hall = Path.Combine(_Dir, "P_Hall.xml");
            Assert.True(File.Exists(hall));
            Assert.False(File.Exists(Path.Combine(_Dir, "P_Shed.xml")));
            XElement project = XDocument.Load(hall).Root;
            Assert.Equal("Hall", (string)project.Attribute("Name"));
            // The sub-item Window is written as a direct Item of the root, next to its parent
            // Wall.
            Assert.Equal(new[] { "Wall", "Window" }, project.Elements("Item").Select(i => (string)i.Attribute("Name")));
            // the target is not left behind in the configuration
            string target = "";
            Assert.False(Main.cfgGet(new object[] { "*BUILD*", "TARGET" }, ref target));

            // The skipped project is reported here by name.
            Assert.Equal(new[] { "Shed" }, cmd.GetInvalidProjects());
        }

        [Fact]
        public void AMissingFolderOrABadPrefixIsRefusedBeforeAnyExport()
        {
            // A missing folder, a prefix with a path separator and a null prefix are each rejected
            // with ArgumentException. The empty folder afterwards shows none of them wrote
            // anything.
            Assert.Throws<ArgumentException>(() => new ProjectExportCmd { ExportPath = Path.Combine(_Dir, "none"), FilePrefix = "P" }.Run(""));
            Assert.Throws<ArgumentException>(() => new ProjectExportCmd { ExportPath = _Dir, FilePrefix = "a/b" }.Run(""));
            Assert.Throws<ArgumentException>(() => new ProjectExportCmd { ExportPath = _Dir, FilePrefix = null }.Run(""));
            Assert.Empty(Directory.GetFiles(_Dir));
        }
    }
}

namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Reflection;
    using Ath_CSharp.Models.BimExport;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Cpl_Net;
    using RalvoNor.Commands;
    using RalvoNor.Model.Ifc;
    using Xunit;

    /// <summary>The BIM export's work around its dialog: the project's items and their stored attributes, the family settings.</summary>
    [Collection("Host")]
    public class BimExportTests : IDisposable
    {
        private readonly Document _Doc;
        private readonly Ename _Project;

        public BimExportTests()
        {
            // Each test gets a new document with one project, Hall. Its item 1 is a panel with a
            // Fire attribute, and sub-item 2 is a bar without attributes.
            _Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("bim.dwg");
            Ename project = null;
            Assert.True(Main.dictXRec(ref project, new[] { "BUILD_PROJECT", "Hall" }, true));
            _Project = project;
            DtaFilePointer fp = DtaFilePointer.open(DtaType.NODE, DtaFilePointer.kReadWrite, project);
            fp.set("NAME", "Hall");
            fp.set(new object[] { "ITEMS", "1", "NAME" }, "Wall");
            fp.set(new object[] { "ITEMS", "1", "TYPE" }, "PANEL");
            fp.set(new object[] { "ITEMS", "1", "ATTR", "Fire" }, "F30");
            fp.set(new object[] { "ITEMS", "1", "ITEMS", "2", "NAME" }, "Post");
            fp.set(new object[] { "ITEMS", "1", "ITEMS", "2", "TYPE" }, "BAR");
            DtaFilePointer.close(ref fp);
        }

        public void Dispose()
        {
            Main.cfgSet("*IFC_OBJECTS*", null);
            Main.cfgSet("*IFC_PROJECT*", null);
            Editor.Answers.Clear();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Close(_Doc);
        }

        /// <summary>
        /// Calls a private instance method by name. Anything it throws arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        private static object Call(BimExportCmd cmd, string method, params object[] args) =>
            typeof(BimExportCmd).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cmd, args);

        [Fact]
        public void AttributesStoredOnTheProjectComeBackInTheNextExport()
        {
            var cmd = new BimExportCmd();

            // the selection dialog offers the drawing's project; cancelling chooses none
            Editor.Answers.Enqueue(PromptStatus.OK);
            // With OK, the selection gives the single project's Ename; with Cancel, it gives a
            // null or empty one.
            Assert.Equal(_Project, Call(cmd, "SelectProject"));
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.True(Ename.isNullOrEmpty((Ename)Call(cmd, "SelectProject")));

            var project = (BimProject)Call(cmd, "InitializeBimData", _Project);
            // The item and its sub-item come out as one flat list, in the order 1, 2.
            Assert.Equal(new[] { "1", "2" }, project.Items.Select(i => i.ItemNumber));
            Assert.Equal("F30", project.Items[0].Attributes["Fire"]);

            // the dialog's changes are stored on the project node after the export ...
            BimItem wall = project.Items[0];
            wall.Attributes["Fire"] = "F90";
            wall.Attributes["Sound"] = "42 dB";
            // The edited Fire and the new Sound attribute are written to the project node.
            Call(cmd, "WriteIFCAttributesinProject", _Project, new List<BimItem> { wall });

            // ... and override the mapped attributes when the dialog opens again
            var again = new object[] { _Project, (BimProject)Call(cmd, "InitializeBimData", _Project) };
            // The project is read back from the argument array, where reflection leaves it whether
            // the method changes it in place or through a by-ref parameter.
            typeof(BimExportCmd).GetMethod("ReadIFCAttributesinProject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cmd, again);
            var attributes = ((BimProject)again[1]).Items[0].Attributes;
            Assert.Equal("F90", attributes["Fire"]);
            Assert.Equal("42 dB", attributes["Sound"]);
            // Item 2 had no attributes stored, so none are added to it.
            Assert.Empty(((BimProject)again[1]).Items[1].Attributes);
        }

        [Fact]
        public void FamilySettingsAreReadFromTheDrawingsRevitDictionary()
        {
            var cmd = new BimExportCmd();
            // no dictionary: no settings
            Assert.Null(Call(cmd, "ReadRevitExportParameterData"));

            // Builds the chain of named objects dictionary, CPL_DICT and ATH_REVIT, with two
            // records. Only "Door" holds a folder pair.
            using (Transaction tr = _Doc.Database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(_Doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite);
                var cpl = new DBDictionary();
                nod.SetAt("CPL_DICT", cpl);
                var revit = new DBDictionary();
                cpl.SetAt("ATH_REVIT", revit);
                revit.SetAt("Door", new Xrecord { Data = new ResultBuffer(new TypedValue(1, "folder"), new TypedValue(1, "/out/families")) });
                revit.SetAt("Notes", new Xrecord { Data = new ResultBuffer(new TypedValue(1, "author"), new TypedValue(1, "Smith")) });
                tr.Commit();
            }

            // the name is the one of the entry that holds the folder
            var data = (RevitExportParameterData)Call(cmd, "ReadRevitExportParameterData");
            // The file name comes from the key of the entry whose data starts with "folder", not
            // from the first entry.
            Assert.Equal("Door", data.XmlFilename);
            Assert.Equal("/out/families", data.Folder);
        }

        [Fact]
        public void TheIfcExportMapsTheDrawingsProjectsBeforeItWrites()
        {
            string path = Path.Combine(Path.GetTempPath(), "bim_" + Guid.NewGuid().ToString("N") + ".ifc");
            // left behind by an earlier BIM export of another project
            Main.cfgSet(new object[] { "*IFC_OBJECTS*", "9", "NAME" }, "Stale");
            // ExportIfc writes to the file named in the configuration.
            Main.cfgSet(new object[] { "*IFC_PROJECT*", "FILE" }, path);
            try
            {
                new Exporter().ExportIfc();

                var records = IfcExportTests.Read(path);
                Assert.Contains("'Hall'", IfcExportTests.Of(records, "IFCPROJECT").Single());
                // The panel item becomes a plate and the bar item a member, so the stale entry was
                // replaced by the project's own items.
                Assert.Contains("'Wall'", IfcExportTests.Of(records, "IFCPLATE").Single());
                Assert.Contains("'Post'", IfcExportTests.Of(records, "IFCMEMBER").Single());
                Assert.DoesNotContain("Stale", File.ReadAllText(path));
            }
            finally
            {
                // The file is removed even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}

namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Cpl_Net;
    using PLATIUM.GeometryModel.Reader.Impl;
    using RalvoNor.Helpers;
    using RalvoNor.Model.Ifc;
    using RalvoNor.VMs;
    using Xunit;

    /// <summary>The IFC import after its dialog: the IFC file read and written to a new drawing.</summary>
    [Collection("Host")]
    public class IfcImportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "ifcimp_" + Guid.NewGuid().ToString("N"));
        private readonly string _Ifc;

        public IfcImportTests()
        {
            Directory.CreateDirectory(_Dir);
            // The import's template names are built from this folder: ATH_Metric.dwt or
            // ATH_Imperial.dwt, depending on the drawing's measurement.
            HostApplicationServices.Current.Environment["TemplatePath"] = _Dir;

            // an IFC file of one red box, 10 x 20 x 30, placed twice
            var box = new Solid3d();
            box.CreateBox(10, 20, 30);
            Ename boxName = new Ename(StepExportTests.ActiveDatabase().AddDBObject(box));
            var color = new Color(255, 0, 0);
            var exportObject = new ExportObject("Box", ExportObjectType.SOLID, new Dictionary<string, string>(),
                new List<KeyValuePair<Color, Ename>> { new KeyValuePair<Color, Ename>(color, boxName) },
                new List<Matrix3d> { new Matrix3d(), new Matrix3d().setToTranslation(new Vector3d(100, 0, 0)) });
            _Ifc = Path.Combine(_Dir, "box.ifc");
            new Exporter().Write(_Ifc, new List<ExportObject> { exportObject }, false, false, "Boxes");
        }

        public void Dispose()
        {
            HostApplicationServices.Current.Environment.Remove("TemplatePath");
            // One test switches the working drawing to English measurement, so it is set back to
            // metric here.
            HostApplicationServices.WorkingDatabase.Measurement = MeasurementValue.Metric;
            Directory.Delete(_Dir, true);
        }

        /// <summary>The entities of the drawing file's model space.</summary>
        private static List<DBObject> ModelSpace(string dwg)
        {
            // A side database without a document reads the written drawing without opening it in
            // the editor.
            var db = new Database(false, true);
            db.ReadDwgFile(dwg, FileOpenMode.OpenForReadAndAllShare, true, "");
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
            }
        }

        [Fact]
        public void TheIfcSolidsBecomeSolidsOfTheNewDrawing()
        {
            string dwg = Path.Combine(_Dir, "imp.dwg");
            var vm = new IfcImportAcadVM(new IfcReader(), new EntityGenerator());
            // With metric measurement, the template defaults to ATH_Metric.dwt in the template
            // folder.
            Assert.Equal(Path.Combine(_Dir, "ATH_Metric.dwt"), vm.ExportTemplateFullFileName);
            vm.ImportFullFileName = _Ifc;
            vm.ExportFullFileName = dwg;
            vm.CmdOk.Execute(null);
            // An empty ErrorMessage means the import succeeded.
            Assert.Equal("", vm.ErrorMessage);

            List<Solid3d> solids = ModelSpace(dwg).OfType<Solid3d>().ToList();
            Assert.Equal(2, solids.Count);
            // the box's 8 corners and 6 faces, the second one where its placement put it
            Assert.All(solids, s => Assert.Equal(8, s.MeshVertices.Count));
            Assert.All(solids, s => Assert.Equal(6, s.MeshFaces.Count));
            // The second solid is the box moved by 100, so its largest x is 100 + 10/2 = 105 and
            // its lowest z is −30/2 = −15.
            Assert.Equal(105.0, solids[1].MeshVertices.Max(p => p.X), 6);
            Assert.Equal(-15.0, solids[1].MeshVertices.Min(p => p.Z), 6);
            // Only the red, green and blue bits are compared; the alpha byte is masked off.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb() & 0xFFFFFF, solids[0].Color.ColorValue.ToArgb() & 0xFFFFFF);
        }

        [Fact]
        public void FacesWithHolesComeInAsPartsOfASolid()
        {
            Ename plate = new Ename(StepExportTests.ActiveDatabase().AddDBObject(StepExportTests.HoledPlate()));
            string ifc = Path.Combine(_Dir, "plate.ifc"), dwg = Path.Combine(_Dir, "plate.dwg");
            new Exporter().Write(ifc, new List<ExportObject> { new ExportObject("Plate", ExportObjectType.SOLID, new Dictionary<string, string>(),
                new List<KeyValuePair<Color, Ename>> { new KeyValuePair<Color, Ename>(null, plate) }, new List<Matrix3d>()) }, false, false, "P");
            var vm = new IfcImportAcadVM(new IfcReader(), new EntityGenerator()) { ImportFullFileName = ifc, ExportFullFileName = dwg };
            vm.CmdOk.Execute(null);
            Assert.Equal("", vm.ErrorMessage);

            // the plate's 16 corners and 10 faces, top and bottom round their holes
            var solid = Assert.IsType<Solid3d>(ModelSpace(dwg).Single());
            // The plate's 16 corners and 10 faces survive the round trip, its top and bottom
            // keeping their holes.
            Assert.Equal(16, solid.MeshVertices.Count);
            Assert.Equal(10, solid.MeshFaces.Count);
        }

        [Fact]
        public void TheImportIsRefusedForAMissingFileOrAnOpenTargetAndTakesTheImperialTemplate()
        {
            HostApplicationServices.WorkingDatabase.Measurement = MeasurementValue.English;
            var vm = new IfcImportAcadVM(new IfcReader(), new EntityGenerator());
            // With English measurement, the template defaults to ATH_Imperial.dwt.
            Assert.Equal(Path.Combine(_Dir, "ATH_Imperial.dwt"), vm.ExportTemplateFullFileName);

            vm.ImportFullFileName = Path.Combine(_Dir, "none.ifc");
            vm.ExportFullFileName = Path.Combine(_Dir, "a.dwg");
            vm.CmdOk.Execute(null);
            // A missing IFC file gives an error and creates no drawing.
            Assert.NotEqual("", vm.ErrorMessage);
            Assert.False(File.Exists(vm.ExportFullFileName));

            // a drawing open in the editor is not overwritten: both names are cleared
            string open = Path.Combine(_Dir, "open.dwg");
            File.WriteAllText(open, "");
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add(open);
            try
            {
                vm.ImportFullFileName = _Ifc;
                vm.ExportFullFileName = open;
                vm.CmdOk.Execute(null);
                // Naming a drawing that is open in the editor clears both file names and reports
                // an error. The drawing is left with its empty content.
                Assert.Equal("", vm.ImportFullFileName);
                Assert.Equal("", vm.ExportFullFileName);
                Assert.NotEqual("", vm.ErrorMessage);
                Assert.Equal("", File.ReadAllText(open));
            }
            finally
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Close(doc);
            }

            // the file dialogs propose the template for the template only
            string template = vm.ExportTemplateFullFileName;
            // A file at the template path must exist. The IFC file dialog still leaves the import
            // name empty, while the template dialog chooses it again.
            File.WriteAllText(template, "");
            vm.CmdOpenIfcFile.Execute(null);
            Assert.Equal("", vm.ImportFullFileName);
            vm.ExportTemplateFullFileName = "";
            vm.CmdOpenTemplateFile.Execute(null);
            Assert.Equal(template, vm.ExportTemplateFullFileName);
        }
    }
}
