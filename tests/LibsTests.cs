/*
 * Exercises the object libraries against three sources: the current drawing's dictionaries,
 * library files in a per-test temporary folder, and a catalogue placed in the configuration.
 * Definitions are usually planted straight into the drawing with DrawingFolder and Record, then
 * read through a library made by LibraryFactory and loaded. A change is checked by loading a new
 * library from the same source, so the assertion sees what was actually written rather than the
 * changed instance. Several tests open a second drawing so the current drawing's library starts
 * empty, and close it in finally even when an assertion fails. The constructor and Dispose reset
 * the configuration entries and queued answers the library code reads and writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;
using Autodesk.AutoCAD.ApplicationServices;
using Cpl_Net;
using RalvoNor.Commands;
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
        /// <summary>
        /// A fresh folder per test, named by a new GUID, so file libraries from different tests
        /// never share a path. Dispose deletes it with its contents.
        /// </summary>
        private readonly string _Dir;

        public LibsTests()
        {
            _Doc = Application.DocumentManager.Add("LibsTest.dwg");
            _Dir = Path.Combine(Path.GetTempPath(), "libs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_Dir);
            // Library entries are cleared before the test as well as after, so a test aborted
            // earlier cannot leave state behind.
            Main.cfgSet("*OBJ_LIB*", null);
            Main.cfgSet("*LIB_TREE*", null);
            Main.libOwriteSet(0);
        }

        public void Dispose()
        {
            Application.DocumentManager.Close(_Doc);
            Main.cfgSet("*OBJ_LIB*", null);
            Main.cfgSet("*LIB_TREE*", null);
            // Besides the entries cleared at start, this removes the catalogue, the save command's
            // stored entries and the queued question answers that individual tests set.
            Main.cfgSet(Main.CatalogueRoot, null);
            Main.cfgSet("*ATE_XREF*", null);
            Main.cfgSet("*SAVE*", null);
            Main.QuestionAnswers.Clear();
            Directory.Delete(_Dir, true);
        }

        /// <summary>Puts a folder with definitions of the type into the drawing's library; gives the records.</summary>
        internal static Ename[] DrawingFolder(string folder, string type, params string[] names)
        {
            // The folder is a dictionary under CPL_OBJ whose key joins kind and name, as the
            // record path checked in the import test shows (FOLDER:Stahl).
            Ename dict = Main.dictObj(new[] { "CPL_OBJ", Main.strLib("FOLDER", folder) }, true);
            using (var fp = DtaFilePointer.open(DtaType.DictionaryFolder, DtaFilePointer.kReadWrite, dict))
            {
                // The empty key writes the folder's own data: two timestamps and a label, which
                // libraries show as the folder description.
                fp.set("", LibraryReader.CreateFolderData(DateTime.UtcNow, DateTime.UtcNow, folder + " label"));
            }
            // With no names only the folder is made, as for the empty Holz folder. Records come
            // back in the order the names were given.
            return names.Select(name =>
            {
                Ename en = null;
                // Each definition is an xrecord one level below its folder, keyed as TYPE:name.
                Main.dictXRec(ref en, new[] { "CPL_OBJ", Main.strLib("FOLDER", folder), Main.strLib(type, name) }, true);
                using (var fp = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kReadWrite, en))
                {
                    // A null key sets the record's whole data to the item Record builds.
                    fp.set(null, Record(type, name, name + " label"));
                }
                return en;
            }).ToArray();
        }

        /// <summary>
        /// Builds a definition's data in its "" section. NAME is left out when null, and the
        /// creation time is fixed in UTC so a test can compare it after a save and reload.
        /// </summary>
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

        /// <summary>
        /// The library reads the current drawing's dictionaries when loaded. Each call gives a new
        /// instance, which is how tests see what earlier changes wrote.
        /// </summary>
        private static Library CurrentDrawing(LibraryType type)
        {
            Library lib = LibraryFactory.Create(type).Create(LibSourceType.CurrentDwg);
            lib.Load();
            return lib;
        }

        /// <summary>
        /// Builds the file library from the drawing's Stahl folder with A1 and A2. It is saved to a
        /// file and loaded again from a new FileInfo, so its content is what the file holds.
        /// </summary>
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

            // The label DrawingFolder wrote comes back as the folder description, and Record's
            // fixed creation time survives the save and reload.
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
        [Fact]
        public void DefinitionsAndFoldersMovedRenamedAndDeletedInAFileLibraryAreSavedToTheFile()
        {
            FileInfo file;
            Library lib = SavedFileLibrary(out file);
            ILibraryReader reader = lib.Reader;

            // Move with a null name keeps A1's name, and Rename changes only the last path part,
            // so A2 becomes Stahl\B2. A new library from the same path confirms the saved state.
            LibraryFolder wood = reader.CreateFolder(lib.Root, "Holz");
            reader.Move(lib.FindDefinition("Stahl\\A1"), wood, null);
            reader.Rename(lib.FindDefinition("Stahl\\A2"), "B2");
            Assert.True(reader.Save());

            Library again = LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(new FileInfo(file.FullName));
            again.Load();
            Assert.Equal(new[] { "Holz", "Stahl" }, again.Folders.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Holz\\A1", "Stahl\\B2" }, again.CollectDefinitions().Select(d => d.Path).OrderBy(p => p));
            Assert.Equal("B2", again.FindDefinition("Stahl\\B2").Name);

            // Deleting Holz\A1 empties Holz. Renaming the Stahl folder changes the path of the
            // definition inside it, so only Eisen\B2 is left.
            Assert.True(again.Reader.Delete(again.FindDefinition("Holz\\A1")));
            again.Reader.Rename(again.FindFolder("Stahl"), "Eisen");
            Assert.True(again.Reader.Save());
            Library third = LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(new FileInfo(file.FullName));
            third.Load();
            Assert.Equal(new[] { "Eisen\\B2" }, third.CollectDefinitions().Select(d => d.Path));
        }

        [Fact]
        public void DefinitionsAndFoldersMovedRenamedAndDeletedInTheDrawingLibraryChangeTheDrawing()
        {
            // Holz has no definitions and Profile holds a BAR definition. The BGR library
            // therefore sees only the three Stahl entries, and the BAR one later checks that the
            // other type is untouched.
            DrawingFolder("Stahl", "BGR", "A1", "A2", "A3");
            DrawingFolder("Holz", "BGR");
            DrawingFolder("Profile", "BAR", "P1");
            Library lib = CurrentDrawing(LibraryType.BGR_OBJECT);
            Assert.Equal(new[] { "Stahl\\A1", "Stahl\\A2", "Stahl\\A3" }, lib.CollectDefinitions().Select(d => d.Path).OrderBy(p => p));

            // A non-null name renames during the move, so A1 lands as Holz\H1. Moving Holz under
            // Stahl afterwards carries H1 along, giving Stahl\Holz\H1.
            lib.Reader.Move(lib.FindDefinition("Stahl\\A1"), lib.FindFolder("Holz"), "H1");
            lib.Reader.Rename(lib.FindDefinition("Stahl\\A2"), "B2");
            lib.Reader.Move(lib.FindFolder("Holz"), lib.FindFolder("Stahl"), null);
            Assert.True(lib.Reader.Delete(lib.FindDefinition("Stahl\\A3")));

            Library again = CurrentDrawing(LibraryType.BGR_OBJECT);
            Assert.Equal(new[] { "Stahl\\B2", "Stahl\\Holz\\H1" }, again.CollectDefinitions().Select(d => d.Path).OrderBy(p => p));
            Assert.Equal("B2", again.FindDefinition("Stahl\\B2").Name);
            // The BAR library holds nothing besides Profile\P1, so none of the BGR changes reached
            // the other type.
            Assert.Empty(CurrentDrawing(LibraryType.BAR).CollectDefinitions().Where(d => d.Path != "Profile\\P1"));
        }

        [Fact]
        public void UsedOrReferencedDrawingDefinitionsAreNotDeleted()
        {
            Ename[] records = DrawingFolder("Stahl", "BGR", "A1", "A2");
            Ename usage = null;
            // An entry in CPL_LOBJ/REF keyed by A1's record is enough for the library to report A1
            // as used.
            Main.dictXRec(ref usage, new[] { "CPL_LOBJ", "REF" }, true);
            using (var fp = DtaFilePointer.open(DtaType.dictionary, DtaFilePointer.kReadWrite, usage))
            {
                fp.set(new object[] { records[0] }, new[] { new Ename(77) });
            }
            Library lib = CurrentDrawing(LibraryType.BGR_OBJECT);

            Assert.True(lib.FindDefinition("Stahl\\A1").IsUsed);
            // Deleting a used definition, or a folder that contains one, throws rather than
            // returning false. The unused A2 still deletes.
            Assert.Throws<InvalidOperationException>(() => lib.Reader.Delete(lib.FindDefinition("Stahl\\A1")));
            Assert.Throws<InvalidOperationException>(() => lib.Reader.Delete(lib.FindFolder("Stahl")));
            Assert.True(lib.Reader.Delete(lib.FindDefinition("Stahl\\A2")));

            // A3 is added to the drawing after the library was loaded. After the purge the library
            // lists only the used A1.
            DrawingFolder("Stahl", "BGR", "A3");
            lib.Reader.Purge(lib);
            Assert.Equal(new[] { "Stahl\\A1" }, lib.CollectDefinitions().Select(d => d.Path));
        }

        [Fact]
        public void DefinitionImportedFromTheCatalogueLandsInTheDrawingWithItsReferences()
        {
            var catalogue = new DataItem();
            // The catalogue uses the same FOLDER:name and TYPE:name keys as a library file. K1's
            // REF entry names K2 by type and path.
            catalogue.set(new[] { "FOLDER:Norm", "" }, LibraryReader.CreateFolderData(DateTime.UtcNow, DateTime.UtcNow, "Norm label"));
            DataItem assembly = Record("BGR", "K1", "K1 label");
            assembly.set(new[] { "", "REF" }, new[] { "ATE@BGR@Norm\\K2" });
            catalogue.set(new[] { "FOLDER:Norm", "BGR:K1" }, assembly);
            catalogue.set(new[] { "FOLDER:Norm", "BGR:K2" }, Record("BGR", "K2", "K2 label"));
            Main.cfgSet(Main.CatalogueRoot, catalogue);
            Libraries libs = LibraryFactory.CreateLibraries(LibraryType.BGR_OBJECT);
            libs.Catalogue.Load();
            LibObjectDefinition k1 = libs.Catalogue.FindDefinition("Norm\\K1");
            Assert.Single(k1.IsReferencing);
            Assert.True(libs.Catalogue.IsReadOnly);

            // Importing K1 brings K2 in as well. The imported K1 refers to the drawing's K2 by its
            // new id, and K2 is marked as referenced.
            LibObjectDefinition imported = libs.CurrentLibrary.ImportFrom(libs.Catalogue, k1, IntPtr.Zero);

            Assert.Equal("Norm\\K1", imported.Path);
            LibObjectDefinition k2 = libs.CurrentLibrary.FindDefinition("Norm\\K2");
            Assert.NotNull(k2);
            Assert.Equal(new[] { k2.Id }, imported.IsReferencing);
            Assert.True(k2.IsReferenced);
        }

        [Fact]
        public void DefinitionImportedFromAFileIntoTheDrawingAndExportedBack()
        {
            FileInfo file;
            Library fileLib = SavedFileLibrary(out file);
            // Opening a second drawing leaves the current drawing's library empty, so the import
            // below is the only thing in it.
            Document other = Application.DocumentManager.Add("Other.dwg");
            try
            {
                Library drawing = CurrentDrawing(LibraryType.BGR_OBJECT);
                Assert.Empty(drawing.CollectDefinitions());

                LibObjectDefinition imported = drawing.ImportFrom(fileLib, fileLib.FindDefinition("Stahl\\A2"), IntPtr.Zero);
                Assert.Equal("Stahl\\A2", imported.Path);
                // The drawing reader maps a definition to its dictionary record. The path after
                // its first element shows where the import was written, and a freshly loaded
                // library shows the label came along.
                Ename record = ((CurrentDwgLibReader)drawing.Reader).GetSourceId(imported);
                string[] path = null;
                Assert.True(Main.objDictPath(record, ref path));
                Assert.Equal(new[] { "CPL_OBJ", "FOLDER:Stahl", "BGR:A2" }, path.Skip(1));
                Assert.Equal("A2 label", CurrentDrawing(LibraryType.BGR_OBJECT).FindDefinition("Stahl\\A2").Description.ToFormattedLabel());

                // Renamed to A9 in the drawing and then exported, the definition is added beside
                // the file's A1 and A2 instead of replacing A2. The reload after the drawing
                // closes shows this.
                drawing.Reader.Rename(imported, "A9");
                LibObjectDefinition exported = fileLib.ImportFrom(drawing, imported, IntPtr.Zero);
                Assert.Equal("Stahl\\A9", exported.Path);
                Assert.True(fileLib.Reader.Save());
            }
            finally
            {
                Application.DocumentManager.Close(other);
            }
            Library again = LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(new FileInfo(file.FullName));
            again.Load();
            Assert.Equal(new[] { "Stahl\\A1", "Stahl\\A2", "Stahl\\A9" }, again.CollectDefinitions().Select(d => d.Path).OrderBy(p => p));
        }

        [Fact]
        public void ImportOfAnExistingDefinitionOverwritesOnlyWhenTheUserSaysSo()
        {
            FileInfo file;
            Library fileLib = SavedFileLibrary(out file);
            Ename[] records;
            Document other = Application.DocumentManager.Add("Other.dwg");
            try
            {
                // The drawing already holds its own Stahl\A1 labelled "mine". The import meets a
                // name clash and asks a question, which is answered from QuestionAnswers.
                records = DrawingFolder("Stahl", "BGR", "A1");
                using (var fp = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kReadWrite, records[0]))
                {
                    fp.set(new[] { "", "LABEL" }, "mine");
                }
                Library drawing = CurrentDrawing(LibraryType.BGR_OBJECT);

                // Answer 0 keeps the drawing's definition, though the import still returns one and
                // the question names A1. Answer 1 later overwrites it with the file's label.
                Main.QuestionAnswers.Enqueue(0);
                Assert.NotNull(drawing.ImportFrom(fileLib, fileLib.FindDefinition("Stahl\\A1"), IntPtr.Zero));
                Assert.Contains("A1", Main.LastQuestion);
                Assert.Equal("mine", CurrentDrawing(LibraryType.BGR_OBJECT).FindDefinition("Stahl\\A1").Description.Label);

                Main.QuestionAnswers.Enqueue(1);
                drawing.ImportFrom(fileLib, fileLib.FindDefinition("Stahl\\A1"), IntPtr.Zero);
                Assert.Equal("A1 label", CurrentDrawing(LibraryType.BGR_OBJECT).FindDefinition("Stahl\\A1").Description.Label);
            }
            finally
            {
                Application.DocumentManager.Close(other);
            }
        }

        [Fact]
        public void LastSelectionIsRememberedPerTypeAndFoundAgainInItsLibrary()
        {
            FileInfo file;
            Library fileLib = SavedFileLibrary(out file);
            DrawingFolder("Profile", "BAR", "P1");
            // One selection object stores a BGR choice from the file library and a BAR choice from
            // the drawing. Each is found again through new Libraries of its type, and Panel, never
            // stored, gives null.
            var selection = new LibraryObjectSelection();
            Libraries libs = LibraryFactory.CreateLibraries(LibraryType.BGR_OBJECT);
            Library opened = libs.FindLibrary(FolderType.User, file);
            opened.Load();
            selection.StoreSelection(libs, opened, opened.FindDefinition("Stahl\\A2"));
            Libraries barLibs = LibraryFactory.CreateLibraries(LibraryType.BAR);
            barLibs.CurrentLibrary.Load();
            selection.StoreSelection(barLibs, barLibs.CurrentLibrary, barLibs.CurrentLibrary.FindDefinition("Profile\\P1"));

            LibObjectDefinition bgr = selection.GetLastSelection(LibraryFactory.CreateLibraries(LibraryType.BGR_OBJECT), LibraryObjectType.BGR);
            LibObjectDefinition bar = selection.GetLastSelection(LibraryFactory.CreateLibraries(LibraryType.BAR), LibraryObjectType.Bar);

            Assert.Equal("Stahl\\A2", bgr.Path);
            Assert.Equal("Profile\\P1", bar.Path);
            Assert.Null(selection.GetLastSelection(libs, LibraryObjectType.Panel));
        }

        /// <summary>The save command's steps before its view, in its order, and the save dialog they open.</summary>
        private static LibSaveVM SaveDialog(LibSaveCmd cmd, Library library)
        {
            // Each step is a non-public instance method of the command, called by reflection. The
            // definition read first supplies the item being saved and its object type; the last
            // folder and the preselection are looked up in the library.
            Func<string, object[], object> step = (name, args) => typeof(LibSaveCmd).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, args);
            var saving = (LibObjectDefinition)step("ReadDefinitionData", new object[0]);
            var lastFolder = (LibraryFolder)step("GetLastSelectedFolder", new object[] { library });
            var preSelection = (LibObjectDefinition)step("GetPreSelection", new object[] { library });
            return new LibSaveVM(library, new LibObjectPreviewFactory(), new LibObjectTest(), saving.ObjectType, saving, preSelection, lastFolder, cmd);
        }

        [Fact]
        public void SaveWritesTheChosenFolderNameAndItemNumberAndTheNextSaveStartsInThatFolder()
        {
            DrawingFolder("Fassade", "BGR", "A1");
            Library drawing = CurrentDrawing(LibraryType.BGR_OBJECT);
            drawing.Reader.CreateFolder(drawing.FindFolder("Fassade"), "Fenster");
            // These save entries give the definition the command reads its type, its name and the
            // item number 7.
            Main.cfgSet(new[] { "*SAVE*", "SUBTYPE" }, "BGR");
            Main.cfgSet(new[] { "*SAVE*", "NAME" }, "N1");
            Main.cfgSet(new[] { "*SAVE*", "ORDER" }, "7");
            var cmd = new LibSaveCmd();
            Library library = LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(LibSourceType.Current);
            LibSaveVM vm = SaveDialog(cmd, library);
            object closedWith = null;
            vm.CompleteAction = o => closedWith = o;

            // Saving with no folder chosen does not close the dialog. After Fenster is chosen and
            // the item number dialog answers 42, saving closes it with 1.
            vm.CmdSave.Execute(null);
            Assert.Null(closedWith);
            vm.SelectedFolder = library.FindFolder("Fassade\\Fenster");
            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Enqueue("42");
            vm.CmdItemNumber.Execute(null);
            vm.CmdSave.Execute(null);
            Assert.Equal(1, closedWith);
            // The write step runs by reflection with the dialog's results, which is the part of
            // the command after its view closes.
            typeof(LibSaveCmd).GetMethod("WriteData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { vm.SavingDefinition, vm.SelectedFolder, vm.DefinitionToOverwrite });

            string[] folder = null;
            string name = null, order = null;
            // The chosen folder is stored as its path parts, the name stays N1, and the item
            // number 7 is replaced by 42. A new save dialog then starts in Fassade\Fenster, whose
            // path ends with a separator.
            Assert.True(Main.cfgGet(new[] { "*SAVE*", "FOLDER" }, ref folder) && Main.cfgGet(new[] { "*SAVE*", "NAME" }, ref name) && Main.cfgGet(new[] { "*SAVE*", "ORDER" }, ref order));
            Assert.Equal(new[] { "Fassade", "Fenster" }, folder);
            Assert.Equal("N1", name);
            Assert.Equal("42", order);
            Assert.Equal("Fassade\\Fenster\\", SaveDialog(new LibSaveCmd(), LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(LibSourceType.Current)).SelectedFolder.Path);
        }

        [Fact]
        public void PreviewOfADefinitionIsDrawnFromItsDataInTheChosenView()
        {
            DrawingFolder("Stahl", "BGR", "A1");
            Library lib = CurrentDrawing(LibraryType.BGR_OBJECT);
            LibObjectDefinition a1 = lib.FindDefinition("Stahl\\A1");
            var factory = new LibObjectPreviewFactory();

            // For SimpleFront and FullModel the preview holds one BGR display list. That list
            // carries the definition's data, FULL set to true and a VIEW parameter.
            PLATIUM.ViewModels.GdxFolder.Gdx preview = factory.CreatePreview(lib, a1, PLATIUM.ViewModels.GdxFolder.ViewDirection.SimpleFront, PLATIUM.ViewModels.GdxFolder.ViewType.FullModel);

            GdxInterface drawn = Assert.Single(preview.DisplayLists);
            Assert.Equal("BGR", drawn.Kind);
            string name = null;
            bool full = false;
            Assert.True(drawn.Data.get(new[] { "", "NAME" }, ref name) && drawn.Parameters.get("FULL", ref full));
            Assert.Equal("A1", name);
            Assert.True(full);
            Assert.NotNull(drawn.Parameters.get("VIEW"));
        }

        /// <summary>Writes a library file: folder Stahl with BGR A1 referencing A2, BGR A2 and BAR P1; gives the loaded library.</summary>
        private Library ReferencingFileLibrary(string fileName)
        {
            var file = new FileInfo(Path.Combine(_Dir, fileName));
            // The file is written directly rather than through a library, so A1's reference is set
            // in its REF entry. The library covers both BGR and BAR, so P1 also shows as Stahl\P1.
            DataItem data = LibraryReader.CreateLibDataHeader(file);
            data.set(new[] { "FOLDER:Stahl", "" }, LibraryReader.CreateFolderData(DateTime.UtcNow, DateTime.UtcNow, "Stahl label"));
            DataItem a1 = Record("BGR", "A1", "A1 label");
            a1.set(new[] { "", "REF" }, new[] { "LIB@BGR@Stahl\\A2" });
            data.set(new[] { "FOLDER:Stahl", "BGR:A1" }, a1);
            data.set(new[] { "FOLDER:Stahl", "BGR:A2" }, Record("BGR", "A2", "A2 label"));
            data.set(new[] { "FOLDER:Stahl", "BAR:P1" }, Record("BAR", "P1", "P1 label"));
            Assert.True(Main.d_bwrite(null, file.FullName, data));
            Library lib = LibraryFactory.Create(LibraryType.BGR_OBJECT | LibraryType.BAR).Create(new FileInfo(file.FullName));
            lib.Load();
            return lib;
        }

        [Fact]
        public void FileLibraryWithAnUpperCaseExtensionOpensAndADeletedDefinitionLeavesNoReferenceBehind()
        {
            // An upper-case LIB.OLBX opens like any library file, and once loaded A1 refers to A2
            // by its id.
            Library lib = ReferencingFileLibrary("LIB.OLBX");
            Assert.Equal(new[] { lib.FindDefinition("Stahl\\A2").Id }, lib.FindDefinition("Stahl\\A1").IsReferencing);

            // The library is read again after Clear with no Save in between. Neither A2 nor A1's
            // reference to it comes back.
            Assert.True(lib.Reader.Delete(lib.FindDefinition("Stahl\\A2")));
            lib.Clear();
            lib.Load();

            Assert.Equal(new[] { "Stahl\\A1", "Stahl\\P1" }, lib.CollectDefinitions().Select(d => d.Path).OrderBy(p => p));
            Assert.Empty(lib.FindDefinition("Stahl\\A1").IsReferencing);
        }

        [Fact]
        public void FileLibraryMovesOntoTheSamePlaceKeepTheEntriesAndAFilteredFolderCopyHoldsOnlyTheChosenTypes()
        {
            Library lib = ReferencingFileLibrary("lib.olbx");
            // Both moves target the place the item already has. The reload shows them kept,
            // neither dropped nor duplicated.
            lib.Reader.Move(lib.FindDefinition("Stahl\\A2"), lib.FindFolder("Stahl"), null);
            lib.Reader.Move(lib.FindFolder("Stahl"), lib.Root, null);
            // The copy filtered to BGR takes A1 and A2 but not the BAR P1, while the original
            // Stahl keeps all three.
            LibraryFolder copy = lib.Reader.Copy(lib.FindFolder("Stahl"), lib.Root, "Kopie", new System.Collections.Generic.HashSet<LibraryObjectType> { LibraryObjectType.BGR });
            Assert.True(lib.Reader.Save());

            Assert.Equal(new[] { "Kopie\\A1", "Kopie\\A2" }, copy.Items.Select(d => d.Path).OrderBy(p => p));
            Library again = LibraryFactory.Create(LibraryType.BGR_OBJECT | LibraryType.BAR).Create(new FileInfo(Path.Combine(_Dir, "lib.olbx")));
            again.Load();
            Assert.Equal(new[] { "Kopie\\A1", "Kopie\\A2", "Stahl\\A1", "Stahl\\A2", "Stahl\\P1" }, again.CollectDefinitions().Select(d => d.Path).OrderBy(p => p));
        }

        [Fact]
        public void DrawingLibraryThatCannotBeReadIsReportedAsNotInitialized()
        {
            string path = Path.Combine(_Dir, "lib.dwg");
            // The file exists when the library is created and is gone when it loads. Loading then
            // throws a plain Exception with this message.
            File.WriteAllText(path, string.Empty);
            Library lib = LibraryFactory.Create(LibraryType.BGR_OBJECT).Create(new FileInfo(path));
            File.Delete(path);

            Assert.Equal("Reader not initialized", Assert.Throws<Exception>(() => lib.Load()).Message);
        }
    }
}
