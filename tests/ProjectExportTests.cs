using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using RalvoNor.Commands;
using Xunit;

namespace Tests
{
    /// <summary>Export of the drawing's building projects, and the list of the invalid ones.</summary>
    [Collection("Host")]
    public class ProjectExportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "projtest_" + Guid.NewGuid().ToString("N"));
        private readonly Document _Doc;

        public ProjectExportTests()
        {
            Directory.CreateDirectory(_Dir);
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
                obj.Erase();
            }
            return new Ename(id);
        }

        private static void AddProject(string name, object[] item, object[] subItem = null)
        {
            Ename id = null;
            Assert.True(Main.dictXRec(ref id, new[] { "BUILD_PROJECT", name }, true));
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
            Assert.Equal(0, cmd.Run(""));

            string hall = Path.Combine(_Dir, "P_Hall.xml");
            Assert.True(File.Exists(hall));
            Assert.False(File.Exists(Path.Combine(_Dir, "P_Shed.xml")));
            XElement project = XDocument.Load(hall).Root;
            Assert.Equal("Hall", (string)project.Attribute("Name"));
            Assert.Equal(new[] { "Wall", "Window" }, project.Elements("Item").Select(i => (string)i.Attribute("Name")));
            // the target is not left behind in the configuration
            string target = "";
            Assert.False(Main.cfgGet(new object[] { "*BUILD*", "TARGET" }, ref target));

            Assert.Equal(new[] { "Shed" }, cmd.GetInvalidProjects());
        }

        [Fact]
        public void AMissingFolderOrABadPrefixIsRefusedBeforeAnyExport()
        {
            Assert.Throws<ArgumentException>(() => new ProjectExportCmd { ExportPath = Path.Combine(_Dir, "none"), FilePrefix = "P" }.Run(""));
            Assert.Throws<ArgumentException>(() => new ProjectExportCmd { ExportPath = _Dir, FilePrefix = "a/b" }.Run(""));
            Assert.Throws<ArgumentException>(() => new ProjectExportCmd { ExportPath = _Dir, FilePrefix = null }.Run(""));
            Assert.Empty(Directory.GetFiles(_Dir));
        }
    }
}
