using System;
using System.IO;
using System.Linq;
using Ath_CSharp.Models.Libs;
using Autodesk.AutoCAD.ApplicationServices;
using Cpl_Net;
using RalvoNor.Model.Libs;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    /// <summary>Libraries: files, the current drawing's library, import and export, selections, the use commands.</summary>
    [Collection("Host")]
    public class LibsTests : IDisposable
    {
        private readonly Document _Doc;
        private readonly string _Dir;

        public LibsTests()
        {
            _Doc = Application.DocumentManager.Add("LibsTest.dwg");
            _Dir = Path.Combine(Path.GetTempPath(), "libs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_Dir);
            Main.cfgSet("*OBJ_LIB*", null);
            Main.cfgSet("*LIB_TREE*", null);
            Main.libOwriteSet(0);
        }

        public void Dispose()
        {
            Application.DocumentManager.Close(_Doc);
            Main.cfgSet("*OBJ_LIB*", null);
            Main.cfgSet("*LIB_TREE*", null);
            Main.cfgSet(Main.CatalogueRoot, null);
            Main.QuestionAnswers.Clear();
            Directory.Delete(_Dir, true);
        }

        /// <summary>Puts a folder with definitions of the type into the drawing's library; gives the records.</summary>
        internal static Ename[] DrawingFolder(string folder, string type, params string[] names)
        {
            Ename dict = Main.dictObj(new[] { "CPL_OBJ", Main.strLib("FOLDER", folder) }, true);
            using (var fp = DtaFilePointer.open(DtaType.DictionaryFolder, DtaFilePointer.kReadWrite, dict))
            {
                fp.set("", LibraryReader.CreateFolderData(DateTime.UtcNow, DateTime.UtcNow, folder + " label"));
            }
            return names.Select(name =>
            {
                Ename en = null;
                Main.dictXRec(ref en, new[] { "CPL_OBJ", Main.strLib("FOLDER", folder), Main.strLib(type, name) }, true);
                using (var fp = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kReadWrite, en))
                {
                    fp.set(null, Record(type, name, name + " label"));
                }
                return en;
            }).ToArray();
        }

        internal static DataItem Record(string type, string name, string label)
        {
            var record = new DataItem();
            record.set(new[] { "", "TYPE" }, type);
            if (name != null)
            {
                record.set(new[] { "", "NAME" }, name);
            }
            record.set(new[] { "", "LABEL" }, label);
            record.set(new[] { "", "CREATE" }, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
            return record;
        }

        private static Library CurrentDrawing(LibraryType type)
        {
            Library lib = LibraryFactory.Create(type).Create(LibSourceType.CurrentDwg);
            lib.Load();
            return lib;
        }

        private Library SavedFileLibrary(out FileInfo file)
        {
            DrawingFolder("Stahl", "BGR", "A1", "A2");
            file = new FileInfo(Path.Combine(_Dir, "lib.olbx"));
            Assert.True(CurrentDrawing(LibraryType.BGR_OBJECT).Reader.SaveAs(file));
            Library lib = LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(new FileInfo(file.FullName));
            lib.Load();
            return lib;
        }

        [Fact]
        public void LibrarySavedToAFileLoadsAgainWithItsFoldersAndDefinitions()
        {
            FileInfo file;
            Library lib = SavedFileLibrary(out file);

            LibraryFolder folder = Assert.Single(lib.Folders);
            Assert.Equal("Stahl", folder.Name);
            Assert.Equal("Stahl label", folder.Description.ToFormattedLabel());
            Assert.Equal(new[] { "Stahl\\A1", "Stahl\\A2" }, folder.Items.Select(d => d.Path).OrderBy(p => p));
            LibObjectDefinition a1 = lib.FindDefinition("Stahl\\A1");
            Assert.Equal(LibraryObjectType.BGR, a1.ObjectType);
            Assert.Equal("A1 label", a1.Description.ToFormattedLabel());
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), a1.CreationTime);
            Assert.False(lib.IsReadOnly);
        }
    }
}
