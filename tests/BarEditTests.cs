/*
 * Runs the bar definition editor, its static part-adding path, the raster editor and the profile
 * dialogs against a live drawing, with every prompt answered from queues. Each test edits a new
 * BAR object, wraps it in a reader, adds entities to model space, and queues the answers for
 * editor prompts, message boxes, name dialogs and library picks in the order the commands ask for
 * them. It then runs commands and reads back what was written under keys such as BT/<part>/MOV in
 * the reader's source data. The answer queues are static, so the constructor and Dispose both
 * empty them. The Host collection stops these tests from running in parallel with others in that
 * collection on the shared document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ath_CSharp.Models.Bar;
using Ath_CSharp.Models.BarDefEditor;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.Views.Interfaces;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Cpl_Net;
using NetCommands;
using PLATIUM.Views.Controls;
using PLATIUM.Views.Controls.GeneralMessageBox;
using PLATIUM.ViewModels.CommandVMs.NormProfileVMs;
using PLATIUM.ViewModels.CommandVMs.ParametricProfiles;
using PLATIUM.ViewModels.Persistence;
using Xunit;
using EditorVM = RalvoNor.VMs.BarDefEditorVM;
using ReturnCode = Ath_CSharp.VMs.BarDefEditor.BarDefEditorVM.ReturnCode;
using CplPoint = Cpl_Net.Point3d;
using Vector3d = Cpl_Net.Vector3d;
using Matrix3d = Cpl_Net.Matrix3d;
using Vertex = Cpl_Net.Vertex;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    /// <summary>The bar definition editor, its parts and the profile commands, through the plug-in's own classes.</summary>
    [Collection("Host")]
    public class BarEditTests : IDisposable
    {
        /// <summary>The library selection the editor asks: gives the queued definitions.</summary>
        private sealed class QueuedLibrary : ILibLoadCmd
        {
            /// <summary>
            /// Each SelectDefinition call takes one entry from this queue, so a test queues one
            /// definition for each library pick it expects.
            /// </summary>
            public readonly Queue<Ename> Next = new Queue<Ename>();

            /// <summary>
            /// When the queue is empty this returns null instead of throwing.
            /// </summary>
            public Ename SelectDefinition(LibraryType libType, LibraryObjectType typeFilter, Ename preSelection) => Next.Count > 0 ? Next.Dequeue() : null;

            /// <summary>
            /// Importing is not scripted, and every call reports false.
            /// </summary>
            public bool ImportDefinitions(Library library) => false;
        }

        /// <summary>
        /// xUnit builds a new class instance for each test, so this queue starts empty in every
        /// test.
        /// </summary>
        private readonly QueuedLibrary _Library = new QueuedLibrary();
        private readonly Document _Doc;

        public BarEditTests()
        {
            // Uses the active document, or adds a drawing when none is open, so the model-space
            // helpers below have a database to write into.
            _Doc = Application.DocumentManager.MdiActiveDocument ?? Application.DocumentManager.Add("Drawing1.dwg");
            // These answer queues are static and shared by every test, so anything left over from
            // an earlier test would answer this test's first prompts.
            Editor.Answers.Clear();
            GeneralMessageBoxHelper.Answers.Clear();
            Ath_Net.LspDlg.NameAnswers.Clear();
            // Sends the command view models' message boxes to the helper, so they are answered
            // from GeneralMessageBoxHelper.Answers.
            PLATIUM.ViewModels.Core.CommandVM.InitMessageBox(GeneralMessageBoxHelper.ShowMessageBox);
        }

        public void Dispose()
        {
            Editor.Answers.Clear();
            GeneralMessageBoxHelper.Answers.Clear();
            Ath_Net.LspDlg.NameAnswers.Clear();
            // Detaches the message box hook set in the constructor.
            PLATIUM.ViewModels.Core.CommandVM.InitMessageBox(null);
            // Writes null under the *HZ_BAR* configuration key at the end of each test.
            Main.cfgSet(new object[] { "*HZ_BAR*" }, null);
        }

        private static BarDefReader NewReader()
        {
            // Starts from an empty Ename, which editObj fills in through the ref parameter before
            // the reader wraps it.
            Ename bar = new Ename();
            Main.editObj(ref bar, "BAR", true);
            var reader = new BarDefReader(bar);
            // Reset runs before the reader is returned, so every test starts from the reader's
            // reset state and not from whatever editObj left.
            reader.Reset();
            return reader;
        }

        private EditorVM NewEditor(BarDefReader reader)
        {
            // Library picks made by the editor come from _Library.Next, so a test controls them by
            // queuing Enames there.
            return new EditorVM(reader, true, _Library) { WindowHandle = new IntPtr(1) };
        }

        private ObjectId AddToModelSpace(Entity entity)
        {
            Database db = _Doc.Database;
            // Each call uses its own committed transaction, so the entity is in the database
            // before the returned id is used in a selection answer.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var space = (BlockTableRecord)tr.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                ObjectId id = space.AppendEntity(entity);
                // Registering the new entity with the transaction is what makes the commit keep
                // it; after the commit the database owns it.
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Takes a flat list of x,y pairs. For example, Outline(0,0,20,0,20,5) adds vertex 0 at
        /// (0,0), vertex 1 at (20,0) and vertex 2 at (20,5). The count must be even, because xy[i +
        /// 1] is read for each pair.
        /// </summary>
        private static Polyline Outline(params double[] xy)
        {
            var pl = new Polyline();
            for (int i = 0; i < xy.Length; i += 2)
            {
                pl.AddVertexAt(i / 2, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
            }
            // Closing joins the last vertex back to the first, so the shape is a closed outline
            // and not a chain.
            pl.Closed = true;
            return pl;
        }

        /// <summary>
        /// Lists the corners counterclockwise from (x,y). Rectangle(0,0,20,10) gives (0,0), (20,0),
        /// (20,10) and (0,10).
        /// </summary>
        private static Polyline Rectangle(double x, double y, double w, double h) => Outline(x, y, x + w, y, x + w, y + h, x, y + h);

        /// <summary>
        /// The editor writes its parts here, so the asserts read the reader's source data and not
        /// the view model.
        /// </summary>
        private static DataItem Data(BarDefReader reader) => ObjectStore.Data(reader.Source);

        private static Vector3d Moved(DataItem data, string key)
        {
            // v starts as null and holds whatever get places there for the BT/key/MOV path.
            Vector3d v = null;
            data.get(new object[] { "BT", key, "MOV" }, ref v);
            return v;
        }

        /// <summary>
        /// Covers the whole editing path. The first pick is the base point and the second is a
        /// selection of two rectangles. Parts are keyed "1" and "2" in pick order, and the first
        /// one becomes the current part.
        /// </summary>
        [Fact]
        public void EditorAddsMovesRemovesPartsAndSavesTheDefinition()
        {
            BarDefReader reader = NewReader();
            EditorVM vm = NewEditor(reader);
            ObjectId a = AddToModelSpace(Rectangle(0, 0, 20, 10));
            ObjectId b = AddToModelSpace(Rectangle(100, 0, 10, 10));

            Editor.Answers.Enqueue("0,0,0");
            Editor.Answers.Enqueue(new[] { a, b });
            vm.CmdAddParts.Execute(null);

            // Keys are numbered strings starting at "1", in the order the objects were selected.
            Assert.Equal(new[] { "1", "2" }, vm.Parts.Select(p => p.Key));
            Assert.True(vm.Parts.All(p => p.IsContourPart));
            Assert.Equal("1", ((Ath_CSharp.VMs.BarDefEditor.BarPartDefVM)vm.CurrentPartVM).Key);

            // Drag part 1: base point, new position, then the direction of its new rotation.
            Editor.Answers.Enqueue("0,0,0");
            Editor.Answers.Enqueue("30,40,0");
            Editor.Answers.Enqueue("30,50,0");
            vm.CmdMove.Execute(vm.Parts[0]);

            // The translation is the new position minus the base point: (30,40,0) - (0,0,0) gives
            // x 30 and y 40.
            Vector3d moved = Moved(Data(reader), "1");
            Assert.Equal(30.0, moved.x, 6);
            Assert.Equal(40.0, moved.y, 6);
            // The rotation comes from the direction between the new position and the third pick:
            // (30,50) - (30,40) = (0,10), and atan2(10,0) is π/2.
            double rotation = 0;
            Data(reader).get(new object[] { "BT", "1", "ROT" }, ref rotation);
            Assert.Equal(Math.PI / 2, rotation, 6);

            // Only part 2 is selected, so removing it must drop its whole BT/2 entry and mark the
            // definition changed.
            vm.SelectedParts.Clear();
            vm.SelectedParts.Add(vm.Parts[1]);
            vm.CmdRemoveParts.Execute(null);
            Assert.Null(Data(reader).Find(new object[] { "BT", "2" }));
            Assert.True(vm.IsChanged);

            // No name is queued yet, so this Save As must not go through: IsChanged stays true.
            vm.CmdSaveAs.Execute(null);
            Assert.True(vm.IsChanged);

            // With a name queued, the save clears IsChanged and links the reader to a library
            // object. That object's NAME and parts are then read back from it.
            Ath_Net.LspDlg.NameAnswers.Enqueue("Bar A");
            vm.CmdSaveAs.Execute(null);

            Assert.False(vm.IsChanged);
            Assert.True(reader.TryGetLibId(out Ename saved));
            BarDef stored = reader.ReadFromXR(saved);
            string name = null;
            ObjectStore.Data(saved).get("NAME", ref name);
            Assert.Equal("Bar A", name);
            // Only part "1" survives the removal, and it keeps the 30 from the move.
            Assert.Equal(new[] { "1" }, stored.Parts.Keys);
            Assert.Equal(30.0, stored.Parts["1"].Translation.x, 6);
        }

        /// <summary>
        /// The first run is cancelled at the base point. The second gets a base point but a
        /// cancelled selection. Neither run may add a part or mark the definition changed.
        /// </summary>
        [Fact]
        public void CancelledOrEmptyPicksAddNoParts()
        {
            BarDefReader reader = NewReader();
            EditorVM vm = NewEditor(reader);

            Editor.Answers.Enqueue(PromptStatus.Cancel);
            vm.CmdAddParts.Execute(null);
            Assert.Empty(vm.Parts);

            Editor.Answers.Enqueue("0,0,0");
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            vm.CmdAddParts.Execute(null);
            Assert.Empty(vm.Parts);
            Assert.False(vm.IsChanged);
        }

        [Fact]
        public void BlockIsPickedAsAContourPart()
        {
            BarDefReader reader = NewReader();
            EditorVM vm = NewEditor(reader);
            ObjectId block;
            // Builds a block whose record holds one 10 by 5 rectangle, then inserts it at
            // (50,0,0), so its picked base point differs from the bar's.
            using (Transaction tr = _Doc.Database.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(_Doc.Database.BlockTableId, OpenMode.ForWrite);
                var record = new BlockTableRecord { Name = "BAR_EDIT_PART" };
                block = table.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
                Polyline outline = Rectangle(0, 0, 10, 5);
                record.AppendEntity(outline);
                tr.AddNewlyCreatedDBObject(outline, true);
                tr.Commit();
            }
            ObjectId insert = AddToModelSpace(new BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(50, 0, 0), block));

            // Base point, the block, then the part's own base point.
            Editor.Answers.Enqueue("0,0,0");
            Editor.Answers.Enqueue(new[] { insert });
            Editor.Answers.Enqueue("50,0,0");
            vm.CmdAddContourPart.Execute(null);

            // The part's offset from the bar base point (0,0,0) is the part base point picked at x
            // 50.
            Assert.Equal(50.0, Moved(Data(reader), "1").x, 6);
            // The expected 10 is the rectangle's far corner without the insert's 50 offset. That
            // offset is held in MOV and not in the contour.
            Assert.Equal(10.0, vm.Model.Parts["1"].Contour.getVertex2Array(0).getVertexArray(0).getVertex(0).p2.x, 6);
        }

        /// <summary>
        /// Calls the static AddParts with a closed rectangle and an open line. The one prompt it
        /// raises is the reference point of the single region. Cancelling that prompt adds nothing
        /// and leaves CurrentIndex at 0.
        /// </summary>
        [Fact]
        public void AddPartsAsksTheReferencePointOfASingleRegionAndCountsOpenOutlines()
        {
            BarDefReader reader = NewReader();
            var scene = new ACADScene(_Doc);
            Ename rect = ACADScene.ToEname(AddToModelSpace(Rectangle(10, 10, 20, 20)));
            Ename line = ACADScene.ToEname(AddToModelSpace(new Line(new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0), new Autodesk.AutoCAD.Geometry.Point3d(5, 0, 0))));

            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.False(EditorVM.AddParts(new[] { rect, line }, new CplPoint(0, 0, 0), scene, reader, null, out string status));
            Assert.Equal(0, reader.CurrentIndex);

            Editor.Answers.Enqueue("10,10,0");
            // With the reference point (10,10,0) the call succeeds. CurrentIndex 1 shows that only
            // the rectangle became a part, and the status text has to contain "1".
            Assert.True(EditorVM.AddParts(new[] { rect, line }, new CplPoint(0, 0, 0), scene, reader, null, out status));
            Assert.Contains("1", status);
            Assert.Equal(1, reader.CurrentIndex);
            // MOV is the reference point minus the base point: (10,10) - (0,0) gives x 10.
            Assert.Equal(10.0, Moved(Data(reader), "1").x, 6);
            BarDef def = reader.ReadFromSource();
            Vertex first = def.Parts["1"].Contour.getVertex2Array(0).getVertexArray(0).getVertex(0);
            // The contour is stored relative to the reference point. Its first corner (10,10)
            // minus the reference point (10,10) gives (0,0).
            Assert.Equal(0.0, first.p1.x, 6);
            Assert.Equal(0.0, first.p1.y, 6);
        }

        [Fact]
        public void SheetPartsTakeTheirSideFromThePickedDirection()
        {
            BarDefReader reader = NewReader();
            var scene = new ACADScene(_Doc);
            // Makes an open two-vertex polyline and tags it TYPE BLECH with the given SCONS value,
            // so AddParts treats it as a sheet.
            Ename Sheet(string scons)
            {
                var pl = new Polyline();
                pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                pl.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
                Ename e = ACADScene.ToEname(AddToModelSpace(pl));
                ObjectStore.Entity(e).set("TYPE", "BLECH");
                ObjectStore.Entity(e).set("SCONS", scons);
                return e;
            }
            // Reads BT/key/INV, which stays false when no entry was written.
            bool Inverted(string key)
            {
                bool inv = false;
                Data(reader).get(new object[] { "BT", key, "INV" }, ref inv);
                return inv;
            }
            Ename below = Sheet("SHEET"), above = Sheet("SHEET"), bond = Sheet("BOND");
            ObjectStore.Entity(bond).set("INV", true);

            // Only two directions are queued for three sheets: one below the line for part 1 and
            // one above it for part 2. The BOND sheet is expected to keep its own INV of true
            // without a prompt.
            Editor.Answers.Enqueue("0,-10,0");
            Editor.Answers.Enqueue("0,10,0");
            Assert.True(EditorVM.AddParts(new[] { below, above, bond }, new CplPoint(0, 0, 0), scene, reader, null, out string status));
            Assert.Equal(3, reader.CurrentIndex);
            // A picked direction below the sheet, y -10, sets INV. One above it, y +10, leaves it
            // unset.
            Assert.True(Inverted("1"));
            Assert.False(Inverted("2"));
            Assert.True(Inverted("3"));

            // A cancelled direction adds nothing.
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.False(EditorVM.AddParts(new[] { Sheet("SHEET") }, new CplPoint(0, 0, 0), scene, reader, null, out status));
            // The failed call must not advance the part index past the three parts already added.
            Assert.Equal(3, reader.CurrentIndex);
        }

        [Fact]
        public void UnreadableDefinitionGoesToTheExtendedDialogOrStartsANewOne()
        {
            BarDefReader reader = NewReader();
            EditorVM vm = NewEditor(reader);
            // The definition carries VERSION 2 in its own stored object, and the library pick
            // hands it to CmdLoad.
            var newer = new DataItem();
            newer.set("VERSION", 2);
            Ename definition = ObjectStore.Create(newer);
            object closedWith = null;
            vm.CompleteAction = o => closedWith = o;

            _Library.Next.Enqueue(definition);
            // Answering Yes to the three-button box closes the editor through CompleteAction with
            // translateFirst.
            GeneralMessageBoxHelper.Answers.Enqueue(MessageBoxResult.Yes);
            vm.CmdLoad.Execute(null);

            // The command hands the bar to the extended dialog for translateFirst.
            Assert.Equal(ReturnCode.translateFirst, (ReturnCode)closedWith);
            Assert.Equal(new[] { "Erweiterter Dialog", "Zurücksetzen", "Abbrechen" }, GeneralMessageBoxHelper.LastButtons);
            int version = 0;
            // The reader's own data now has a VERSION entry.
            Assert.True(Data(reader).get("VERSION", ref version));

            // closedWith is reset so the Cancel run can show that CompleteAction is not called at
            // all.
            closedWith = null;
            _Library.Next.Enqueue(definition);
            GeneralMessageBoxHelper.Answers.Enqueue(MessageBoxResult.Cancel);
            vm.CmdLoad.Execute(null);
            Assert.Null(closedWith);
        }

        [Fact]
        public void CutContourFollowsTheChosenKind()
        {
            BarDefReader reader = NewReader();
            // The outline is an L with six corners: (0,0), (20,0), (20,5), (5,5), (5,20) and
            // (0,20). It is added as the single contour part at the origin.
            reader.AddContour(Main.gVllRegions(new Vertex2Array(Main.gEVl(ACADScene.ToEname(AddToModelSpace(Outline(0, 0, 20, 0, 20, 5, 5, 5, 5, 20, 0, 20))), false)), true),
                new CplPoint(0, 0, 0), null);
            EditorVM vm = NewEditor(reader);
            // Selecting the only part is what makes CurrentPartVM point at it.
            vm.SelectedParts.Add(vm.Parts.Single());
            var part = (Ath_CSharp.VMs.BarDefEditor.BarPartDefVM)vm.CurrentPartVM;

            // Without a cut contour yet, stub removal takes the rectangle around the default one.
            Assert.Null(part.Model.CutContour);
            vm.CmdEditCutContour.Execute(ContourType.StubRemoval);
            Assert.Equal(ContourType.StubRemoval, part.SelectedCutContour.Value);
            Vertex2Array cut = null;
            Assert.True(Data(reader).get(new object[] { "BT", "1", "CUT" }, ref cut));
            // Stub removal writes a four-vertex cut contour under BT/1/CUT, a rectangle.
            Assert.Equal(4, cut.getVertexArray(0).len());

            vm.CmdEditCutContour.Execute(ContourType.BlockRemoval);
            Assert.Equal(ContourType.BlockRemoval, part.SelectedCutContour.Value);
            // Block removal gives six vertices, the same count as the L outline's corners.
            Assert.Equal(6, part.Model.CutContour.getVertexArray(0).len());

            // Lav is requested only after the machining state is set to Notch.
            vm.SelectedMachiningState.Value = MachiningState.Notch;
            vm.CmdEditCutContour.Execute(ContourType.Lav);
            Assert.Equal(ContourType.Lav, part.SelectedCutContour.Value);
        }

        /// <summary>
        /// A PROFIL object part has no contour. Asking for block removal must fall back to
        /// DefaultBlock and write no cut contour.
        /// </summary>
        [Fact]
        public void BlockRemovalOfAPartWithoutContourKeepsItsKind()
        {
            BarDefReader reader = NewReader();
            Ename profile = ACADScene.ToEname(AddToModelSpace(new Entity("ATH_PROFIL")));
            ObjectStore.Entity(profile).set("TYPE", "PROFIL");
            reader.AddPart(new CplPoint(0, 0, 0), "PROFIL", profile, false);
            EditorVM vm = NewEditor(reader);
            vm.SelectedParts.Add(vm.Parts.Single());
            var part = (Ath_CSharp.VMs.BarDefEditor.BarPartDefVM)vm.CurrentPartVM;
            Assert.True(part.IsObjectPart);

            vm.CmdEditCutContour.Execute(ContourType.BlockRemoval);

            Assert.Equal(ContourType.DefaultBlock, part.SelectedCutContour.Value);
            Assert.Null(part.Model.CutContour);
        }

        [Fact]
        public void RemovedPartLeavesTheGlazing()
        {
            BarDefReader reader = NewReader();
            var glazing = new BarGlazing("24", 24, lUnit.kMillimeter);
            foreach (double x in new[] { 0.0, 10.0 })
            {
                reader.AddContour(new Vertex3Array(new Vertex2Array(Main.gEVl(ACADScene.ToEname(AddToModelSpace(Rectangle(x, 0, 5, 5))), false))), new CplPoint(0, 0, 0), null);
                // CurrentIndex right after AddContour is the new part's key: 1 on the first pass
                // and 2 on the second. Each glazing part therefore matches one contour part.
                reader.WriteToSource(new BarGlazingPart(reader.CurrentIndex.ToString()), glazing);
            }
            EditorVM vm = NewEditor(reader);
            // Parts[1] is the part keyed "2", the rectangle at x 10.
            vm.SelectedParts.Add(vm.Parts[1]);
            vm.CmdRemoveParts.Execute(null);

            // A second editor built on the same reader sees only glazing part "1", so the removal
            // reached the stored data.
            Assert.Equal(new[] { "1" }, NewEditor(reader).GlazingParts.Select(p => p.Key));
        }

        [Fact]
        public void PlanarAnglePreviewMarksTheRotationOfADirectedPart()
        {
            BarDefReader reader = NewReader();
            reader.AddContour(new Vertex3Array(new Vertex2Array(Main.gEVl(ACADScene.ToEname(AddToModelSpace(Rectangle(0, 0, 5, 5))), false))), new CplPoint(0, 0, 0), null);
            // Part 1 is given a clockwise direction and the rotation point (5,0,0) under
            // PLANANG/PARTS/1.
            Data(reader).set(new object[] { "PLANANG", "PARTS", "1", "DIR" }, (int)RotationDirection.Clockwise);
            Data(reader).set(new object[] { "PLANANG", "PARTS", "1", "RP" }, new CplPoint(5, 0, 0));
            EditorVM vm = NewEditor(reader);
            vm.PlanarAngleVM.SelectedPlanarAngleParts.Add(vm.PlanarAngleVM.Parts.Single());
            // The tab invalidates its preview; Mono's dispatcher cannot queue the update, so it is run here.
            try
            {
                vm.SelectedTabItem = Ath_CSharp.VMs.BarDefEditor.TabItem.PLANAR_ANGLE;
            }
            catch (NotImplementedException)
            {
            }
            // The preview update is private and found by name. If it is renamed, GetMethod returns
            // null and Invoke throws a NullReferenceException.
            typeof(EditorVM).GetMethod("UpdatePlanarAnglePreview", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            // The single preview point sits at the stored rotation point's x of 5.
            Assert.Equal(5.0, vm.PlanarAnglePreview.Points.Single().Value.x, 6);
        }

        [Fact]
        public void ItemNumbersAreSetThroughTheOrderDialog()
        {
            BarDefReader reader = NewReader();
            reader.AddContour(new Vertex3Array(new Vertex2Array(Main.gEVl(ACADScene.ToEname(AddToModelSpace(Rectangle(0, 0, 5, 5))), false))), new CplPoint(0, 0, 0), null);
            EditorVM vm = NewEditor(reader);
            // This dialog's answer queue is static, and neither the constructor nor Dispose clears
            // it.
            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Clear();

            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Enqueue("P-7");
            // Called with a part, the number goes to BT/1/ORDER. Called with the editor itself, it
            // goes to the top-level ORDER.
            vm.CmdSetItemNumber.Execute(vm.Parts.Single());
            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Enqueue("B-1");
            vm.CmdSetItemNumber.Execute(vm);

            string part = null, bar = null;
            Data(reader).get(new object[] { "BT", "1", "ORDER" }, ref part);
            Data(reader).get("ORDER", ref bar);
            Assert.Equal("P-7", part);
            Assert.Equal("B-1", bar);
        }

        [Fact]
        public void PartsConvertToReferencesOfTheirOwnDefinitions()
        {
            BarDefReader reader = NewReader();
            EditorVM vm = NewEditor(reader);
            ObjectId a = AddToModelSpace(Rectangle(0, 0, 20, 10));
            ObjectId b = AddToModelSpace(Rectangle(50, 0, 10, 10));
            Editor.Answers.Enqueue("0,0,0");
            Editor.Answers.Enqueue(new[] { a, b });
            vm.CmdAddParts.Execute(null);
            vm.SelectedParts.Clear();
            foreach (var p in vm.Parts.ToList())
            {
                vm.SelectedParts.Add(p);
            }

            // One name is queued for each selected part and is used in part order. A missing name
            // would leave a part unconverted.
            Ath_Net.LspDlg.NameAnswers.Enqueue("Part 1");
            Ath_Net.LspDlg.NameAnswers.Enqueue("Part 2");
            vm.CmdConvertToReference.Execute(null);

            Assert.Equal(2, vm.Parts.Count);
            Assert.True(vm.Parts.All(p => p.IsReferencePart));
            foreach (BarReferencePartDef reference in vm.Model.Parts.Values.Cast<BarReferencePartDef>())
            {
                // Each part gets its own new definition holding just that part.
                Assert.Single(reference.ReferencedDefinition.Parts);
            }
            // Converting parts must not link the edited bar itself to a library entry.
            Assert.False(reader.TryGetLibId(out Ename _));
        }

        /// <summary>A bar of the definition in the drawing, with a raster at its start; its definition has one contour part.</summary>
        private Ename NewBar(out Ename assembly)
        {
            var definition = new DataItem();
            var contour = new Vertex3Array(new Vertex2Array(Main.gEVl(ACADScene.ToEname(AddToModelSpace(Rectangle(0, 0, 20, 10))), false)));
            // The definition holds one 20 by 10 contour under BT/1/CONTOUR. It is stored as its
            // own object, and its Ename is placed in the bar's NAME.
            definition.set(new object[] { "BT", "1", "CONTOUR" }, contour);
            Ename definitionId = ObjectStore.Create(definition);
            Ename bar = ACADScene.ToEname(AddToModelSpace(new Entity("ATH_BAR")));
            DataItem data = ObjectStore.Data(bar);
            data.set("TYPE", "BAR");
            data.set("NAME", definitionId);
            var asm = new DataItem();
            // The assembly's unit and label sit under an empty first key. The raster editor later
            // shows "Raster A" as its label.
            asm.set(new object[] { "", "INSUNIT" }, (int)lUnit.kMillimeter);
            asm.set(new object[] { "", "NAME" }, "Raster A");
            assembly = ObjectStore.Create(asm);
            var raster = new Ath_CSharp.Models.BarBgr.RasterDefinition(Ath_CSharp.Models.BarBgr.PositioningType.Start);
            using (var pointer = DtaFilePointer.open(DtaType.OBJNUM, DtaFilePointer.kReadWrite, bar))
            {
                Ath_CSharp.Models.BarBgr.RasterDefinition.WriteTo(pointer, new DataKey("BGRS", "*BGRS*"), raster);
            }
            return bar;
        }

        [Fact]
        public void RasterEditorPlacesTheAssemblyAndWritesTheRastersBack()
        {
            Ename bar = NewBar(out Ename assembly);
            var selection = Ath_CSharp.VMs.BarBgr.BarSelection.Create(bar);
            // The raster list is read back from what NewBar wrote, so the editor starts from
            // stored data.
            var rasters = new List<Ath_CSharp.Models.BarBgr.RasterDefinition> { Ath_CSharp.Models.BarBgr.RasterDefinition.Read(ObjectStore.Data(bar).get(new object[] { "BGRS", "*BGRS*" })) };
            var vm = new RalvoNor.VMs.BarBgrACADVM(rasters, selection, _Library);
            object closedWith = null;
            vm.CompleteAction = o => closedWith = o;

            // Without an assembly there is nothing to place.
            vm.CmdTranslate.Execute(null);
            Assert.Null(closedWith);

            // The bar block holds exactly one entity, built from the bar whose definition has one
            // contour part.
            string barBlock = vm.CreateBarBlock();
            using (Transaction tr = _Doc.Database.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(_Doc.Database.BlockTableId, OpenMode.ForRead);
                var block = (BlockTableRecord)tr.GetObject(table[barBlock], OpenMode.ForRead);
                Assert.Single(block);
            }

            // Loading the assembly through the library pick sets the label from its NAME and makes
            // translation possible.
            _Library.Next.Enqueue(assembly);
            vm.CmdLoad.Execute(null);
            Assert.Equal("Raster A", vm.CurrentAssemblyLabel);
            vm.CmdTranslate.Execute(null);
            Assert.Equal(Ath_CSharp.VMs.BarBgr.BarBgrVM.ReturnCode.translateFirst, (Ath_CSharp.VMs.BarBgr.BarBgrVM.ReturnCode)closedWith);
            Assert.NotNull(vm.CreateAsmBlock());

            // The interactive step as the command runs it: a move of 10 along the drawing's X.
            var request = new TransformationRequest(TransformationTypePolicy.CreateFromDescriptions(new[] { TransformationType.translation }))
            {
                Transformation = vm.GetAssemblyTransformation(),
            };
            // The one translation step takes this vector answer, so Next finishes after a single
            // call.
            Editor.Answers.Enqueue(new Vector3d(10, 0, 0));
            Assert.Equal(TransformationStepResult.finished, request.Next());
            vm.ApplyAssemblyTransformation(request.Transformation);

            // The raster frame takes the drawing's X as its -Y.
            Vector3d moved = vm.SelectedRasterVM.Model.GetTransformation().translation();
            // A move of +10 along the drawing's X becomes -10 along the raster's Y, with no change
            // in its X.
            Assert.Equal(-10.0, moved.y, 6);
            Assert.Equal(0.0, moved.x, 6);

            vm.CmdOk.Execute(null);
            Matrix3d stored = null;
            Assert.True(ObjectStore.Data(bar).get(new object[] { "BGRS", "*BGRS*", "MTX" }, ref stored));
            Assert.Equal(-10.0, stored.translation().y, 6);
            Assert.Contains(bar, Ath_Net.Ath.RebuiltBars);
            Assert.Contains(bar, Main.UpdatedObjects);
        }

        [Fact]
        public void ProfileCommandsStoreTheAcceptedProfileWhereTheNextDialogStarts()
        {
            // The ACAD dialog type is private and nested, so it is fetched by name. If it is
            // renamed, GetNestedType returns null and CreateInstance throws.
            Type acadVM = typeof(RalvoNor.Commands.NormProfileCmd).GetNestedType("CreateNormBarAcadVM", BindingFlags.NonPublic);
            // Each call builds a new view model on a new MyApp, so the second dialog starts only
            // from what the first one stored.
            CreateNormBarVM Open() => (CreateNormBarVM)Activator.CreateInstance(acadVM, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new RalvoNor.Commands.ParametricProfileCmd.MyApp() }, null);
            CreateParametricProfileVM OpenParametric(RalvoNor.Commands.ParametricProfileCmd.MyApp app) => new CreateParametricProfileVM(app, app.CurrentObject, null, app.CurrentParametricProfileLib);
            CreateNormBarVM vm = Open();
            var parametricApp = new RalvoNor.Commands.ParametricProfileCmd.MyApp();
            // The persistence path is written with backslashes, which are swapped for the
            // platform's separator before the folders are checked.
            string[] folders = { PersistentPropertyManager.DirectoryPath.Replace('\\', System.IO.Path.DirectorySeparatorChar), parametricApp.CurrentParametricProfileLib.Folder };
            // Deletes both storage folders before and after the run, so profiles stored elsewhere
            // cannot set the values a dialog starts with.
            void Clear()
            {
                foreach (string folder in folders.Where(System.IO.Directory.Exists))
                {
                    System.IO.Directory.Delete(folder, true);
                }
            }
            Clear();
            try
            {
                // Single throws unless exactly one material named Aluminium and exactly one
                // profile series exist.
                vm.SelectedMaterial = vm.Materials.Single(m => m.Name == "Aluminium");
                vm.SelectedProfiles = vm.ProfileSeries.Single();
                vm.SelectedProfile = "50x30x2";
                vm.CmdOk.Execute(null);

                CreateNormBarVM next = Open();
                // The new dialog opens preselected with what the accepted one stored. The only
                // series is named RR.
                Assert.Equal("Aluminium", next.SelectedMaterial.Name);
                Assert.Equal("RR", next.SelectedProfiles.Name);
                Assert.Equal("50x30x2", next.SelectedProfile);

                // the parametric dialog stores its profile in the application's library
                CreateParametricProfileVM parametric = OpenParametric(parametricApp);
                parametric.Name = "U 60";
                parametric.Width = 60;
                parametric.CmdOk.Execute(null);
                // The stored profile is loaded back by name, and its Width entry is 60.
                Assert.Equal(60, parametricApp.CurrentParametricProfileLib.Load("U 60")["Width"]);
                // A new MyApp opens the parametric dialog on the last stored profile.
                Assert.Equal("U 60", OpenParametric(new RalvoNor.Commands.ParametricProfileCmd.MyApp()).Name);
            }
            finally
            {
                Clear();
            }
        }
    }
}
