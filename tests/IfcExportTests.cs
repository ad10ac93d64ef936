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

namespace Tests
{
    /// <summary>IFC export of the objects the engine mapped (configuration *IFC_OBJECTS*).</summary>
    [Collection("Host")]
    public class IfcExportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "ifctest_" + Guid.NewGuid().ToString("N"));

        public IfcExportTests()
        {
            Directory.CreateDirectory(_Dir);
            var box = new Solid3d();
            box.CreateBox(10, 10, 10);
            Ename boxName = new Ename(StepExportTests.ActiveDatabase().AddDBObject(box));

            // an element with a bar of two boxes side by side (two placements of one solid), and a panel
            Main.cfgSet(new object[] { "*IFC_PROJECT*", "NAME" }, "Hall");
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
        private static Dictionary<string, KeyValuePair<string, string>> Read(string path)
        {
            string text = File.ReadAllText(path);
            Assert.StartsWith("ISO-10303-21;", text);
            Assert.Contains("FILE_SCHEMA(('IFC2X3'));", text);
            Assert.EndsWith("END-ISO-10303-21;", text.TrimEnd());
            var records = new Dictionary<string, KeyValuePair<string, string>>();
            foreach (Match m in Regex.Matches(text, @"^(#\d+)=([A-Z0-9]+)\((.*)\);$", RegexOptions.Multiline))
            {
                records.Add(m.Groups[1].Value, new KeyValuePair<string, string>(m.Groups[2].Value, m.Groups[3].Value));
            }
            foreach (Match reference in Regex.Matches(text.Substring(text.IndexOf("DATA;", StringComparison.Ordinal)), @"#\d+"))
            {
                Assert.True(records.ContainsKey(reference.Value), "undefined " + reference.Value);
            }
            return records;
        }

        private static List<string> Of(Dictionary<string, KeyValuePair<string, string>> records, string type) =>
            records.Values.Where(r => r.Key == type).Select(r => r.Value).ToList();

        [Fact]
        public void SelectedItemsAreWrittenWithSharedPointsColoursAndTheUsersAttributes()
        {
            var exporter = new Exporter();
            BimProject project = exporter.ExportBim();
            Assert.Equal("Hall", project.Name);
            Assert.Equal(new[] { "E1", "B1", "P1" }, project.Items.Select(i => i.ItemNumber));
            Assert.Equal("F30", project.Items[1].Attributes["Fire"]);

            // the user changes the bar's attributes in the dialog
            BimItem bar = project.Items[1];
            bar.Attributes["Fire"] = "F60";
            exporter.setAttributes(new List<BimItem> { bar });
            string path = Path.Combine(_Dir, "hall.ifc");
            exporter.ExportBimRevit(path, new List<string> { "E1" }, true, false);

            var records = Read(path);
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
            Assert.Equal(13, points.Count);
            Assert.Equal(points.Count, points.Distinct().Count());
            Assert.Contains("(15.,5.,-5.)", points);
            Assert.Equal(2, Of(records, "IFCFACETEDBREP").Count);
            Assert.Equal(12, Of(records, "IFCFACE").Count);
            // one colour for both, red
            Assert.Equal(new[] { "$,1.,0.,0." }, Of(records, "IFCCOLOURRGB"));
            Assert.Equal(2, Of(records, "IFCSTYLEDITEM").Count);

            // attributes as properties: the user's value, text escaped
            var properties = Of(records, "IFCPROPERTYSINGLEVALUE");
            Assert.Equal(new[] { "'Fire',$,IFCLABEL('F60'),$", "'Maker',$,IFCLABEL('Smith''s'),$" }, properties);
            Assert.Single(Of(records, "IFCRELDEFINESBYPROPERTIES"));
            var elementsInStorey = Of(records, "IFCRELCONTAINEDINSPATIALSTRUCTURE").Single();
            Assert.Matches(@"^'[0-9A-Za-z_$]{22}',#\d+,\$,\$,\(#\d+\),#\d+$", elementsInStorey);
        }

        [Fact]
        public void FamilyGathersTheItemsWithoutAttributesAndTheWholeMappingGoesToTheConfiguredFile()
        {
            string family = Path.Combine(_Dir, "Door.ifc");
            new Exporter().ExportBimRevit(family, new List<string> { "B1", "P1" }, false, true);

            var records = Read(family);
            Assert.Contains("'Door'", Of(records, "IFCELEMENTASSEMBLY").Single());
            Assert.Single(Of(records, "IFCMEMBER"));
            Assert.Single(Of(records, "IFCPLATE"));
            Assert.Empty(Of(records, "IFCPROPERTYSET"));

            string all = Path.Combine(_Dir, "all.ifc");
            Main.cfgSet(new object[] { "*IFC_PROJECT*", "FILE" }, all);
            new Exporter().ExportIfc();

            records = Read(all);
            Assert.Single(Of(records, "IFCELEMENTASSEMBLY"));
            Assert.Single(Of(records, "IFCMEMBER"));
            Assert.Single(Of(records, "IFCPLATE"));
            Assert.Equal(2, Of(records, "IFCPROPERTYSET").Count);
            Assert.Contains("'Fire',$,IFCLABEL('F90'),$", Of(records, "IFCPROPERTYSINGLEVALUE"));
        }

        [Fact]
        public void RoundSolidsAreWrittenAsClosedShellsWithEveryEdgeWalkedBothWays()
        {
            var cylinder = new Solid3d();
            cylinder.CreateFrustum(10, 5, 5, 5);
            var cone = new Solid3d();
            cone.CreateFrustum(10, 5, 5, 0);
            var solids = new List<KeyValuePair<Color, Ename>>
            {
                new KeyValuePair<Color, Ename>(null, new Ename(StepExportTests.ActiveDatabase().AddDBObject(cylinder))),
                new KeyValuePair<Color, Ename>(null, new Ename(StepExportTests.ActiveDatabase().AddDBObject(cone))),
            };
            string path = Path.Combine(_Dir, "round.ifc");
            new Exporter().Write(path, new List<ExportObject> { new ExportObject("Round", ExportObjectType.SOLID, new Dictionary<string, string>(), solids, new List<Matrix3d>()) }, false, false, "P");

            var records = Read(path);
            // caps of 16 corners and a band of 16 quadrilaterals; a base and a fan of 16 triangles
            var shells = Of(records, "IFCCLOSEDSHELL");
            Assert.Equal(new[] { 18, 17 }, shells.Select(s => Regex.Matches(s, "#").Count));
            Assert.Empty(Of(records, "IFCSTYLEDITEM"));
            foreach (string shell in shells)
            {
                // in a closed shell whose faces all turn the same way, each edge is walked once in each direction
                var edges = new List<string>();
                foreach (Match face in Regex.Matches(shell, @"#\d+"))
                {
                    string bound = Regex.Match(records[face.Value].Value, @"#\d+").Value;
                    string loop = Regex.Match(records[bound].Value, @"#\d+").Value;
                    List<string> points = Regex.Matches(records[loop].Value, @"#\d+").Cast<Match>().Select(m => m.Value).ToList();
                    for (int i = 0; i < points.Count; i++)
                    {
                        edges.Add(points[i] + ">" + points[(i + 1) % points.Count]);
                    }
                }
                Assert.Equal(edges.Count, edges.Distinct().Count());
                Assert.All(edges, e => Assert.Contains(e.Split('>')[1] + ">" + e.Split('>')[0], edges));
            }
        }
    }
}
