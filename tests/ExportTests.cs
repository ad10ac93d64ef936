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

namespace Tests
{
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
            try
            {
                Directory.Delete(_Dir, true);
            }
            catch (IOException)
            {
            }
        }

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
            string text = File.ReadAllText(path);
            int data = text.IndexOf("DATA;", StringComparison.Ordinal);
            header = text.Substring(0, data);
            string body = text.Substring(data + 5);
            Assert.EndsWith("ENDSEC;\nEND-ISO-10303-21;", body.Replace("\r\n", "\n").TrimEnd());
            body = body.Substring(0, body.LastIndexOf("ENDSEC;", StringComparison.Ordinal)).Replace("\r", "").Replace("\n", "");
            var records = new Dictionary<string, KeyValuePair<string, string>>();
            foreach (string record in body.Split(';').Select(r => r.Trim()).Where(r => r.Length > 0))
            {
                var m = Regex.Match(record, @"^(#\d+)=\s*\(?\s*([A-Z_0-9]+)(.*)$");
                Assert.True(m.Success, record);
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

        private static List<string> Flags(Dictionary<string, KeyValuePair<string, string>> records, string name) =>
            records.Values.Where(r => r.Key == name).Select(r => Regex.Match(r.Value, @"(\.[TF]\.)\)$").Groups[1].Value).ToList();

        [Fact]
        public void BoxIsWrittenAsAClosedShellOfSixPlanarFaces()
        {
            var box = new Solid3d();
            box.CreateBox(10, 20, 30);
            string path = Path.Combine(_Dir, "box.stp");

            Assert.Equal(1, new StepExportCmd().ExportStepSolid(Add(box), path));

            string header;
            var records = ReadRecords(path, out header);
            Assert.StartsWith("ISO-10303-21;", header);
            Assert.Contains("FILE_SCHEMA(('AUTOMOTIVE_DESIGN { 1 0 10303 214 3 1 1 }'));", header);
            Assert.Contains("'box.stp'", header);
            // 8 corners and the world origin
            Assert.Equal(9, Count(records, "CARTESIAN_POINT"));
            Assert.Contains(records.Values, r => r.Key == "CARTESIAN_POINT" && r.Value == "('',(-5.0,-10.0,-15.0))");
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
            Assert.Equal(12, edges.Count(f => f == ".T."));
            Assert.Equal(12, edges.Count(f => f == ".F."));
            Assert.All(Flags(records, "ADVANCED_FACE"), f => Assert.Equal(".T.", f));
            Assert.All(Flags(records, "FACE_OUTER_BOUND"), f => Assert.Equal(".T.", f));
            // the product has id, name, description and its contexts
            var product = records.Values.Single(r => r.Key == "PRODUCT").Value;
            Assert.Matches(@"^\('xxx','xxx','',\(#\d+\)\)$", product);
        }

        [Fact]
        public void CylinderFacesTakeTheirSenseFromTheOuterLoop()
        {
            var cylinder = new Solid3d();
            cylinder.CreateFrustum(10, 5, 5, 5);
            string path = Path.Combine(_Dir, "cyl.stp");

            Assert.Equal(1, new StepExportCmd().ExportStepSolid(Add(cylinder), path));

            string header;
            var records = ReadRecords(path, out header);
            Assert.Equal(2, Count(records, "CIRCLE"));
            Assert.Equal(2, Count(records, "EDGE_CURVE"));
            Assert.Equal(2, Count(records, "VERTEX_POINT"));
            Assert.Equal(1, Count(records, "CYLINDRICAL_SURFACE"));
            Assert.Equal(2, Count(records, "PLANE"));
            Assert.Equal(3, Count(records, "FACE_OUTER_BOUND"));
            Assert.Equal(1, Count(records, "FACE_BOUND"));
            Assert.Contains(records.Values, r => r.Key == "CYLINDRICAL_SURFACE" && r.Value.EndsWith(",5.0)"));
            // bottom cap, top cap, side: a single circle runs with the surface normal or against it
            Assert.Equal(new[] { ".T.", ".F.", ".T.", ".T." }, Flags(records, "ORIENTED_EDGE"));
            Assert.Equal(new[] { ".F.", ".T.", ".F." }, Flags(records, "ADVANCED_FACE"));
            // a one-edge loop on the cylinder is bound against the circle's direction
            Assert.Equal(new[] { ".T.", ".T.", ".F." }, Flags(records, "FACE_OUTER_BOUND"));
            Assert.Equal(new[] { ".F." }, Flags(records, "FACE_BOUND"));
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
            odd.SetBoundary(new[] { new Face(new Plane(), true, new BoundaryLoop(LoopType.LoopExterior, new Edge(new OtherCurve()))) });
            Assert.Throws<ArgumentOutOfRangeException>(() => cmd.ExportStepSolid(Add(odd), Path.Combine(_Dir, "odd.stp")));

            // a solid without faces gives an empty shell, which cannot be written
            Assert.Throws<InvalidOperationException>(() => cmd.ExportStepSolid(Add(new Solid3d()), Path.Combine(_Dir, "empty.stp")));
        }

        private class OtherCurve : Curve3d
        {
        }
    }
}
