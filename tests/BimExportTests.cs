using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ath_CSharp.Models.BimExport;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;
using RalvoNor.Commands;
using Xunit;

namespace Tests
{
    /// <summary>The BIM export's work around its dialog: the project's items and their stored attributes, the family settings.</summary>
    [Collection("Host")]
    public class BimExportTests : IDisposable
    {
        private readonly Document _Doc;
        private readonly Ename _Project;

        public BimExportTests()
        {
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

        private static object Call(BimExportCmd cmd, string method, params object[] args) =>
            typeof(BimExportCmd).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cmd, args);

        [Fact]
        public void AttributesStoredOnTheProjectComeBackInTheNextExport()
        {
            var cmd = new BimExportCmd();

            // the selection dialog offers the drawing's project; cancelling chooses none
            Editor.Answers.Enqueue(PromptStatus.OK);
            Assert.Equal(_Project, Call(cmd, "SelectProject"));
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.True(Ename.isNullOrEmpty((Ename)Call(cmd, "SelectProject")));

            var project = (BimProject)Call(cmd, "InitializeBimData", _Project);
            Assert.Equal(new[] { "1", "2" }, project.Items.Select(i => i.ItemNumber));
            Assert.Equal("F30", project.Items[0].Attributes["Fire"]);

            // the dialog's changes are stored on the project node after the export ...
            BimItem wall = project.Items[0];
            wall.Attributes["Fire"] = "F90";
            wall.Attributes["Sound"] = "42 dB";
            Call(cmd, "WriteIFCAttributesinProject", _Project, new List<BimItem> { wall });

            // ... and override the mapped attributes when the dialog opens again
            var again = new object[] { _Project, (BimProject)Call(cmd, "InitializeBimData", _Project) };
            typeof(BimExportCmd).GetMethod("ReadIFCAttributesinProject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cmd, again);
            var attributes = ((BimProject)again[1]).Items[0].Attributes;
            Assert.Equal("F90", attributes["Fire"]);
            Assert.Equal("42 dB", attributes["Sound"]);
            Assert.Empty(((BimProject)again[1]).Items[1].Attributes);
        }

        [Fact]
        public void FamilySettingsAreReadFromTheDrawingsRevitDictionary()
        {
            var cmd = new BimExportCmd();
            // no dictionary: no settings
            Assert.Null(Call(cmd, "ReadRevitExportParameterData"));

            using (Transaction tr = _Doc.Database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(_Doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite);
                var cpl = new DBDictionary();
                nod.SetAt("CPL_DICT", cpl);
                var revit = new DBDictionary();
                cpl.SetAt("ATH_REVIT", revit);
                revit.SetAt("Door", new Xrecord { Data = new ResultBuffer(new TypedValue(1, "folder"), new TypedValue(1, "/out/families")) });
                tr.Commit();
            }

            var data = (RevitExportParameterData)Call(cmd, "ReadRevitExportParameterData");
            Assert.Equal("Door", data.XmlFilename);
            Assert.Equal("/out/families", data.Folder);
        }
    }
}
