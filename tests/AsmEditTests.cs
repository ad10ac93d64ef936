/*
 * Tests the assembly definition editor's view model and the 3D panel command against data kept
 * through DtaFilePointer and objects added to the active drawing. Each test first queues its
 * answers: editor picks and points, library selections, and message box and dialog answers. It
 * then calls the view model or command, which takes those answers from static queues in order. The
 * classes clear those queues when a test starts and when it ends, so leftovers never answer
 * another test's prompts. Results are checked by reading the stored data back; for the editor,
 * that is the edit object the view model writes into. Both classes are in the xUnit "Host"
 * collection, so their tests run one at a time over the shared document and queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.Views.Interfaces;
using RalvoNor.Commands;
using Ath_CSharp.Models.AsmDefEditor;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.VMs.AsmDefEditor;
using Ath_Net;
using Cpl_Net;
using RalvoNor.VMs;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using HostPoint = Autodesk.AutoCAD.Geometry.Point3d;
using ReturnCode = Ath_CSharp.VMs.AsmDefEditor.AsmDefEditorVM.ReturnCode;

namespace Tests
{
    /// <summary>The assembly definition editor (ATH_BGR_EDIT_STD): its view model below the dialog.</summary>
    [Collection("Host")]
    public class AsmEditTests : IDisposable
    {
        /// <summary>
        /// Starts from empty answer queues so nothing left over answers this test's prompts, and
        /// opens a drawing when none is active, since the helpers below add to the active
        /// document's current space.
        /// </summary>
        public AsmEditTests()
        {
            Clear();
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                Application.DocumentManager.Add("Drawing1.dwg");
            }
        }

        /// <summary>
        /// Also resets the *HZ_BGR* configuration entry, which the save test leaves holding the
        /// assembly name.
        /// </summary>
        public void Dispose()
        {
            Clear();
            Main.cfgSet(new object[] { "*HZ_BGR*" }, null);
        }

        /// <summary>
        /// The three static queues the editor tests fill: message box answers, library selections,
        /// and drawing picks or points.
        /// </summary>
        private static void Clear()
        {
            AsmDefEditorVM.MessageBoxAnswers.Clear();
            LspDlg.SelectAnswers.Clear();
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Clear();
        }

        /// <summary>Assembly data: its name and library id, then components (name, type, translation x).</summary>
        private static DataItem Assembly(string name, Ename lib, params Tuple<string, string, double>[] parts)
        {
            // Starts from the reader's default data, so keys not set here keep the reader's
            // defaults.
            DataItem data = AsmDefReader.GetDefaultData();
            data.set(new DataKey("", "NAME"), name);
            data.set(new DataKey("", "OBJ"), lib);
            // Each part gets its TYPE and an MTX that only translates along x: Part("DRILL1",
            // "DRILL", 30) becomes ("DRILL1","TYPE") = "DRILL" and ("DRILL1","MTX") = translation
            // (30, 0, 0).
            foreach (var p in parts)
            {
                data.set(new DataKey(p.Item1, "TYPE"), p.Item2);
                data.set(new DataKey(p.Item1, "MTX"), new Matrix3d().setToTranslation(new Vector3d(p.Item3, 0, 0)));
            }
            return data;
        }

        private static Tuple<string, string, double> Part(string name, string type, double x) => Tuple.Create(name, type, x);

        private static Ename Record(DataItem data, Ename id = null)
        {
            // With no id, a fresh store object is made first; with an id, the data is written as a
            // whole into that object. The id is returned so it can serve as a library reference,
            // as libB and libC do below.
            id = id ?? ObjectStore.Create(new DataItem());
            using (var p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, id))
            {
                p.set(null, data);
            }
            return id;
        }

        /// <summary>
        /// Reads the object's whole data with a null key, the counterpart of Record; tests call it
        /// after each action to see what was written back.
        /// </summary>
        private static DataItem Read(Ename id)
        {
            using (var p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, id))
            {
                return p.get(null);
            }
        }

        /// <summary>The editor as the command makes it: the edit object holds the data, the reader reads it.</summary>
        private static AsmDefEditorACADVM Editor(DataItem data, out Ename source)
        {
            // source starts null so that editObj can fill it by reference with the "BGR" edit
            // object. Record then writes the test data into that object, and the reader built on
            // it gives the data the view model starts from. The help topic set here comes back
            // prefixed in the Insert test.
            source = null;
            Main.editObj(ref source, "BGR", true);
            Record(data, source);
            var reader = new AsmDefReader(source);
            return new AsmDefEditorACADVM(reader, reader.ReadFromSource()) { WindowHandle = new IntPtr(1), HelpTopic = "~_BGR_EDIT_STD" };
        }

        /// <summary>
        /// Adds the entity to the current space in a committed transaction of its own, so it is in
        /// the database before a pick hands its id to the view model.
        /// </summary>
        private static ObjectId AddToModelSpace(Entity entity)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                ObjectId id = space.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Writes one key of a drawing object's data, the way tagged objects carry the type, view
        /// and placement the editor reads.
        /// </summary>
        private static void SetData(ObjectId id, DataKey key, object value)
        {
            using (var p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, new Ename(id)))
            {
                p.set(key, value);
            }
        }

        [Fact]
        public void ObjectsPickedInTheDrawingBecomePartsPlacedFromTheBasePoint()
        {
            // An empty assembly, then three drawing objects: a seal extrusion at x = 100, a closed
            // 40 × 20 outline, and a drill object typed PANEL.
            var vm = Editor(Assembly("A", null), out Ename source);
            var seal = new Entity("CPL_EXTR");
            ObjectId sealId = AddToModelSpace(seal);
            SetData(sealId, new DataKey("MTX"), new Matrix3d().setToTranslation(new Vector3d(100, 0, 0)));
            SetData(sealId, new DataKey("GEN", "TYPE"), "DICHT");
            SetData(sealId, new DataKey("GEN", "VIEW"), 1);
            var outline = new Polyline();
            outline.AddVertexAt(0, new Autodesk.AutoCAD.Geometry.Point2d(0, 0), 0, 0, 0);
            outline.AddVertexAt(1, new Autodesk.AutoCAD.Geometry.Point2d(40, 0), 0, 0, 0);
            outline.AddVertexAt(2, new Autodesk.AutoCAD.Geometry.Point2d(40, 20), 0, 0, 0);
            outline.AddVertexAt(3, new Autodesk.AutoCAD.Geometry.Point2d(0, 20), 0, 0, 0);
            outline.Closed = true;
            ObjectId outlineId = AddToModelSpace(outline);
            // The PANEL drill is the object the editor turns down, which gives the one unsuitable
            // object in the error message.
            ObjectId panelId = AddToModelSpace(new Entity("CPL_DRILL"));
            SetData(panelId, new DataKey("TYPE"), "PANEL");

            // One selection answer holding all three ids, then the base point (10, 0, 0) the parts
            // are placed from.
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(new[] { sealId, outlineId, panelId });
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(new HostPoint(10, 0, 0));
            vm.AddObjects();

            Assert.Equal("2 Bauteil(e) hinzugefügt", vm.InfoMessage);
            Assert.Equal("1 Objekt(e) ungeeignet", vm.ErrorMessage);
            Assert.Equal(2, vm.Selection.Count);
            DataItem data = Read(source);
            // Keys the parts by region: the seal gives the Flat part and the outline the Profile
            // part. ToDictionary would throw if both had the same region.
            var placed = vm.CurrentAssemblyVM.Parts.ToDictionary(p => ((ExtrusionDefinition)p.Model).Region, p => p.Name);
            Matrix3d m = null;
            Assert.True(data.get(new DataKey(placed[ExtrusionDefinition.RegionType.Flat], "MTX"), ref m));
            // The seal at x = 100, measured from the base point at 10, gives 90.
            Assert.Equal(90, m.translation().x, 9);
            Assert.True(data.get(new DataKey(placed[ExtrusionDefinition.RegionType.Profile], "MTX"), ref m));
            Assert.Equal(10, m.translation().x, 9);
            Vertex3Array region = null;
            Assert.True(data.get(new DataKey(placed[ExtrusionDefinition.RegionType.Profile], "REGION"), ref region));
            // The outline's four corners become one contour of four vertices.
            Assert.Equal(4, region.getVertex2Array(0).getVertexArray(0).len());

            // a cancelled pick adds nothing
            vm.AddObjects();
            Assert.Equal(2, vm.CurrentAssemblyVM.Parts.Count);
        }

        [Fact]
        public void ABarPickedInAMetreDrawingKeepsItsLengthInItsUnit()
        {
            var vm = Editor(Assembly("A", null), out Ename source);
            // Group codes 10 and 11 give the bar's start (0,0,0) and end (1.5,0,0), so it is 1.5
            // drawing units long.
            var bar = new Entity("ATH_BAR", new TypedValue(10, new HostPoint(0, 0, 0)), new TypedValue(11, new HostPoint(1.5, 0, 0)));
            ObjectId barId = AddToModelSpace(bar);
            SetData(barId, new DataKey("TYPE"), "NORMBAR");
            SetData(barId, new DataKey("GEN", "TYPE"), "BAR");
            SetData(barId, new DataKey("GEN", "VIEW"), 1);
            // The bar's own unit is millimetres, while INSUNITS 6 makes the drawing unit metres.
            SetData(barId, new DataKey("GEN", "INSUNIT"), lUnit.kMillimeter);
            Application.SetSystemVariable("INSUNITS", (short)6);
            try
            {
                Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(new[] { barId });
                Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(new HostPoint(0, 0, 0));
                vm.AddObjects();
            }
            finally
            {
                // Undone in finally, so a failing pick does not leave the drawing in metres for
                // later tests.
                Application.SetSystemVariable("INSUNITS", null);
            }

            double length = 0;
            Assert.True(Read(source).get(new DataKey(vm.CurrentAssemblyVM.Parts.Single().Name, "LEN"), ref length));
            // 1.5 m read in the bar's millimetres gives 1500, not the 1.5 drawing units.
            Assert.Equal(1500, length, 9);
        }

        [Fact]
        public void TheBlockOfTheInteractiveStepHoldsTheOtherPartsAndTheSlicePlaneMarkers()
        {
            // Three parts at x = 0, 30 and 500; with nothing selected, no block is made.
            var vm = Editor(Assembly("A", null, Part("EXTR1", "EXTR", 0), Part("DRILL1", "DRILL", 30), Part("SLICE1", "SLICE", 500)), out Ename source);
            Assert.Null(vm.CreateBlockWithOutSelection());
            vm.SetSelection(vm.CurrentAssemblyVM.Parts.First(p => p.Name == "EXTR1"));

            // The returned name is that of an outer block whose single entity references the block
            // read below.
            string name = vm.CreateBlockWithOutSelection();

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var scaled = (BlockTableRecord)tr.GetObject(table[name], OpenMode.ForRead);
                var reference = (BlockReference)tr.GetObject(scaled.Single(), OpenMode.ForRead);
                var block = (BlockTableRecord)tr.GetObject(reference.BlockTableRecord, OpenMode.ForRead);
                List<Entity> entities = block.Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
                // Names are sorted before the compare, so the entities may come in any order.
                Assert.Equal(new[] { "3DSOLID", "3DSOLID", "CIRCLE", "LINE", "POINT" }, entities.Select(e => e.DxfName).OrderBy(n => n));
                Assert.Contains(entities, e => e.DxfName == "3DSOLID" && e.Ecs.Translation.X == 30);
                Assert.Contains(entities, e => e is Circle c && c.Center.X == 500);
                tr.Commit();
            }
            // Making the block leaves the selected part's data in the edit object.
            Assert.NotNull(Read(source).get("EXTR1"));
        }

        [Fact]
        public void PartsAddedMovedAndRemovedAreWrittenBackToTheEditObject()
        {
            var vm = Editor(Assembly("A", null, Part("EXTR1", "EXTR", 5)), out Ename source);
            Assert.Equal("A", vm.CurrentAssemblyVM.Model.Name);
            Assert.Equal(5, vm.CurrentAssemblyVM.Parts.Single().Transformation.translation().x);

            // The new extrusion becomes the current part; the move then applies to it, as its
            // translation of (10, 2) read back below shows.
            vm.AddExtrusion();
            AssemblyPartVM added = Assert.IsType<ExtrusionVM>(vm.CurrentPartVM);
            vm.MoveSelection(new Vector3d(10, 2, 0));
            // Selects the first part, EXTR1, before removing it.
            vm.SetSelection(vm.CurrentAssemblyVM.Parts.First());
            vm.RemoveSelection();

            // Nothing was saved explicitly: each add, move and remove is already in the edit
            // object's data.
            DataItem data = Read(source);
            Assert.Null(data.get("EXTR1"));
            Matrix3d m = null;
            Assert.True(data.get(new DataKey(added.Name, "MTX"), ref m));
            Assert.Equal(10, m.translation().x);
            Assert.Equal(2, m.translation().y);
            Assert.True(vm.ModelWasChanged);
            Assert.Equal(added.Name, Assert.Single(vm.CurrentAssemblyVM.Parts).Name);
        }

        [Fact]
        public void OlderPlacementIsFoldedAndReportedAndVariantsAreRefused()
        {
            DataItem data = Assembly("A", null, Part("EXTR1", "EXTR", 0));
            // An older MOV vector next to the part's MTX.
            data.set(new DataKey("EXTR1", "MOV"), new Vector3d(0, 7, 0));
            var vm = Editor(data, out Ename source);

            // The vector's y of 7 is folded into the part's transformation when read; the view
            // model reports this and counts the model as changed.
            Assert.Equal(7, vm.CurrentAssemblyVM.Parts.Single().Transformation.translation().y);
            Assert.Equal(AsmDefEditorACADVM.GetMessage(AssemblyStatus.TransformationChanged).ToString(), vm.ErrorMessage);
            Assert.True(vm.ModelWasChanged);

            // The same data with the VARIANTS flag set cannot be read at all.
            data.set(new DataKey("", "VARIANTS"), true);
            var e = Assert.Throws<AssemblyNotSupportedException>(() => new AsmDefReader(source).ReadFrom(data));
            Assert.Equal(AssemblyStatus.ContainsVariants, e.Reason);
        }

        [Fact]
        public void AnOccurrenceThatWouldContainTheAssemblyItselfIsRefused()
        {
            // Two empty library records. B is written into libB with one occurrence, BGR1, that
            // refers to libA; A, with no parts, is written into libA with its own OBJ set to libA.
            Ename libA = ObjectStore.Create(new DataItem());
            Ename libB = ObjectStore.Create(new DataItem());
            DataItem b = Assembly("B", libB, Part("BGR1", "BGR", 0));
            b.set(new DataKey("BGR1", "BGR"), libA);
            Record(b, libB);
            Record(Assembly("A", libA), libA);
            var vm = Editor(Read(libA), out Ename source);

            // Picking B for an occurrence in A would put A inside itself through B's BGR1, so
            // nothing is added.
            LspDlg.SelectAnswers.Enqueue(libB);
            vm.AddOccurence<CompoundOccurence>();
            Assert.Empty(vm.CurrentAssemblyVM.Parts);
            Assert.Equal("Baugruppe darf sich nicht selbst enthalten", vm.ErrorMessage);

            // C holds only an extrusion, so it is accepted and its part shows inside the
            // occurrence.
            Ename libC = Record(Assembly("C", null, Part("EXTR1", "EXTR", 0)));
            LspDlg.SelectAnswers.Enqueue(libC);
            vm.AddOccurence<CompoundOccurence>();
            var occurrence = Assert.IsType<AssemblyOccurrenceVM>(vm.CurrentAssemblyVM.Parts.Single());
            Assert.Equal("EXTR1", occurrence.Parts.Single().Name);

            // the definition it refers to opens in the editor (the edit object takes its data)
            vm.OpenReference(occurrence);
            // No message box answer is queued for this first call, and the editor stays on A.
            Assert.Equal("A", vm.CurrentAssemblyVM.Model.Name);
            AsmDefEditorVM.MessageBoxAnswers.Enqueue(ReturnCode.Yes);
            // With Yes queued, the second call switches the editor to C.
            vm.OpenReference(occurrence);
            Assert.Equal("C", vm.CurrentAssemblyVM.Model.Name);
            Ename lib = null;
            // The edit object now refers to C's library record.
            Assert.True(Read(source).get(new DataKey("", "OBJ"), ref lib));
            Assert.Equal(libC, lib);
        }

        [Fact]
        public void ACopiedNestedPartKeepsItsPlaceInTheAssemblyUnit()
        {
            // C, in metres, has EXTR1 at x = 2; A has C as occurrence BGR1 at x = 100 in A's unit.
            DataItem c = Assembly("C", null, Part("EXTR1", "EXTR", 2));
            c.set(new DataKey("", "INSUNIT"), lUnit.kMeter);
            Ename libC = Record(c);
            DataItem a = Assembly("A", null, Part("BGR1", "BGR", 100));
            a.set(new DataKey("BGR1", "BGR"), libC);
            var vm = Editor(a, out Ename source);
            var occurrence = Assert.IsType<AssemblyOccurrenceVM>(vm.CurrentAssemblyVM.Parts.Single());
            // Selects the part inside the occurrence, not the occurrence itself.
            vm.SetSelection(occurrence.Parts.Single());

            vm.CopySelection();

            // The copy is added last to A's own parts, with no parent, and becomes the current
            // part.
            AssemblyPartVM copy = vm.CurrentAssemblyVM.Parts.Last();
            Assert.Same(copy, vm.CurrentPartVM);
            Assert.Null(copy.Parent);
            Matrix3d m = null;
            Assert.True(Read(source).get(new DataKey(copy.Name, "MTX"), ref m));
            // 2 m in C becomes 2000 in A's unit; offset by the occurrence's 100, this gives 2100.
            Assert.Equal(2100, m.translation().x, 9);
            Assert.Equal(2, vm.CurrentAssemblyVM.Parts.Count);
        }

        [Fact]
        public void AScrewedJointIsMadeFromTheDialogInTheAssemblyUnit()
        {
            DataItem data = Assembly("A", null);
            data.set(new DataKey("", "INSUNIT"), lUnit.kCentimeter);
            var vm = Editor(data, out Ename source);
            // Clears the dialog's answer queue so an earlier test's entry does not fill this one.
            Ath_CSharp.Dialoge.ScordDlg.Answers.Clear();

            // A null dialog answer adds no part.
            Ath_CSharp.Dialoge.ScordDlg.Answers.Enqueue(null);
            vm.AddPart<ScrewedJointDefinition>();
            Assert.Empty(vm.CurrentAssemblyVM.Parts);

            // A length of 80, given in millimetres.
            var entries = new DataItem();
            entries.set("LEN", 80.0);
            entries.set(new DataKey("", "INSUNIT"), lUnit.kMillimeter);
            Ath_CSharp.Dialoge.ScordDlg.Answers.Enqueue(entries);
            vm.AddPart<ScrewedJointDefinition>();

            var joint = Assert.Single(vm.CurrentAssemblyVM.Parts);
            Assert.True(joint.IsScrewedJoint);
            double length = 0;
            string type = null;
            Assert.True(Read(source).get(new DataKey(joint.Name, "LEN"), ref length));
            Read(source).get(new DataKey(joint.Name, "TYPE"), ref type);
            // 80 mm is stored as 8 in the assembly's centimetres, with the part typed SCORD.
            Assert.Equal(8.0, length, 9);
            Assert.Equal("SCORD", type);
            // Resets the *HZ_SCORD* configuration entry after the dialog run.
            Main.cfgSet(new object[] { "*HZ_SCORD*" }, null);
        }

        [Fact]
        public void AProfileRegionIsTakenFromPickedContoursAndACancelKeepsTheRegionType()
        {
            // A seal part with the default Flat region, in an assembly measured in centimetres.
            DataItem data = Assembly("A", null, Part("DICHT1", "DICHT", 0));
            data.set(new DataKey("", "INSUNIT"), lUnit.kCentimeter);
            var vm = Editor(data, out Ename source);
            var seal = Assert.IsType<ExtrusionVM>(vm.CurrentAssemblyVM.Parts.Single());
            Assert.Equal(ExtrusionDefinition.RegionType.Flat, seal.Region);

            // With no pick queued, the change does not happen and the region stays Flat.
            vm.ChangeRegionType(seal, ExtrusionDefinition.RegionType.Profile);
            Assert.Equal(ExtrusionDefinition.RegionType.Flat, seal.Region);

            // A closed triangle (10,0), (110,0), (110,50) in the drawing, picked below with the
            // base point (10, 0, 0).
            var outline = new Polyline();
            outline.AddVertexAt(0, new Autodesk.AutoCAD.Geometry.Point2d(10, 0), 0, 0, 0);
            outline.AddVertexAt(1, new Autodesk.AutoCAD.Geometry.Point2d(110, 0), 0, 0, 0);
            outline.AddVertexAt(2, new Autodesk.AutoCAD.Geometry.Point2d(110, 50), 0, 0, 0);
            outline.Closed = true;
            ObjectId outlineId = AddToModelSpace(outline);
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(outlineId);
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(new HostPoint(10, 0, 0));
            vm.ChangeRegionType(seal, ExtrusionDefinition.RegionType.Profile);

            Assert.Equal(ExtrusionDefinition.RegionType.Profile, seal.Region);
            Vertex3Array region = null;
            Assert.True(Read(source).get(new DataKey("DICHT1", "REGION"), ref region));
            // Relative to the base point, the corners are (0,0), (100,0) and (100,50). Scaled by a
            // tenth into the assembly's centimetres, they give (0,0), (10,0) and (10,5), where
            // vertices 1 and 2 start.
            VertexArray contour = region.getVertex2Array(0).getVertexArray(0);
            Assert.Equal(3, contour.len());
            Assert.Equal(10, contour.getVertex(1).p1.x, 9);
            Assert.Equal(5, contour.getVertex(2).p1.y, 9);
        }

        [Fact]
        public void InsertLeavesTheParametersInTheConfigurationAndClosesTheDialog()
        {
            var vm = Editor(Assembly("A", null, Part("EXTR1", "EXTR", 0)), out Ename source);
            object closedWith = null;
            // CompleteAction is how the view model closes the dialog; the test keeps the argument
            // it gets.
            vm.CompleteAction = o => closedWith = o;
            // The Top view ends up as "S" under *BGR_INSERT* VIEW.
            vm.CurrentViewDirection = PLATIUM.ViewModels.GdxFolder.ViewDirection.Top;
            try
            {
                vm.Insert();
                Assert.Equal(ReturnCode.InsertInContext, closedWith);
                Ename bgr = null;
                string view = null, help = null;
                Assert.True(Main.cfgGet(new DataKey("*BGR_INSERT*", "BGR"), ref bgr));
                Main.cfgGet(new DataKey("*BGR_INSERT*", "VIEW"), ref view);
                Main.cfgGet(new DataKey("*BGR_INSERT*", "HELP"), ref help);
                Assert.Equal(source, bgr);
                Assert.Equal("S", view);
                // The help topic "~_BGR_EDIT_STD" given in Editor comes back with a "~\" prefix.
                Assert.Equal("~\\~_BGR_EDIT_STD", help);
            }
            finally
            {
                // Removes the *BGR_INSERT* entries so no later test or command sees them.
                Main.cfgSet("*BGR_INSERT*", null);
            }
        }

        /// <summary>A step of a toolbar button below the view (the buttons' handler names the WPF message box).</summary>
        private static void Step(AsmDefEditorACADVM vm, string method, params object[] args)
        {
            // Finds a non-public instance method by its name and the runtime types of the
            // arguments. The types must therefore match the parameters exactly, and no argument
            // may be null, since GetType is called on each. The method's own exceptions come back
            // wrapped in TargetInvocationException.
            typeof(AsmDefEditorACADVM).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(vm, args);
        }

        [Fact]
        public void AnAssemblySavedToTheLibraryIsOpenedAgainByItsId()
        {
            // A with EXTR1; the added extrusion makes two parts and a changed model.
            var vm = Editor(Assembly("A", null, Part("EXTR1", "EXTR", 5)), out Ename source);
            vm.AddExtrusion();
            // The name asked for when the definition is saved.
            LspDlg.NameAnswers.Enqueue("A");
            Step(vm, "SaveModel", false);
            Step(vm, "SaveDefinition", true);

            // After the two save steps, the model counts as unchanged, the edit object refers to a
            // library record, and the name is kept under *HZ_BGR*.
            Assert.False(vm.ModelWasChanged);
            Ename lib = null;
            string name = null;
            Assert.True(Read(source).get(new DataKey("", "OBJ"), ref lib));
            Assert.True(Main.cfgGet(new object[] { "*HZ_BGR*", "NAME" }, ref name));
            Assert.Equal("A", name);

            // another assembly opened from the library and changed: a quiet save goes into its record
            Ename libB = Record(Assembly("B", null, Part("DRILL1", "DRILL", 0)));
            // B is loaded from its record, and its only part is moved by 4 in y.
            Step(vm, "LoadFromDefinition", libB, true);
            vm.SetSelection(vm.CurrentAssemblyVM.Parts.Single());
            vm.MoveSelection(new Vector3d(0, 4, 0));
            Step(vm, "SaveModel", false);
            Step(vm, "SaveDefinition", false);
            Assert.False(vm.ModelWasChanged);
            Matrix3d m = null;
            // The quiet save wrote the move into B's record.
            Assert.True(Read(libB).get(new DataKey("DRILL1", "MTX"), ref m));
            Assert.Equal(4, m.translation().y);

            // back: the saved assembly is loaded from the library by the id its entry got
            Step(vm, "NavigateBackward");
            Assert.Equal("A", vm.CurrentAssemblyVM.Model.Name);
            // A was reloaded with both parts, so the first save had gone into the library.
            Assert.Equal(2, vm.CurrentAssemblyVM.Parts.Count);
        }

        /// <summary>The move step as the command runs it after the dialog: the selected part's block moved from its placement; true when finished.</summary>
        private static bool Locate(AsmDefEditorACADVM vm, object answer)
        {
            // Queues the one answer the translation request takes: a vector or a cancel.
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(answer);
            using (var context = new IsolatedInputContext())
            {
                // The other parts' block is placed in the isolated context. The selected part's
                // block name and placement set up the request, which may only translate.
                context.Emplace(vm.CreateBlockWithOutSelection());
                var selection = vm.CreateBlockWithSelection();
                using (var request = context.CreateTransformationRequest(new[] { TransformationType.translation }))
                {
                    request.BlockName = selection.Item1;
                    request.Transformation = selection.Item2;
                    // Any result but finished applies nothing and leaves the part where it was.
                    if (request.Next() != TransformationStepResult.finished)
                    {
                        return false;
                    }
                    // The request's transformation, now including the move, is handed back to the
                    // view model.
                    vm.ApplyPartTransformation(request.Transformation);
                    return true;
                }
            }
        }

        [Fact]
        public void TheInteractiveStepMovesTheSelectedPartInTheAssemblyUnitAndACancelLeavesIt()
        {
            // DRILL1 at x = 30 in an assembly measured in centimetres, in a drawing that INSUNITS
            // 6 puts in metres.
            DataItem data = Assembly("A", null, Part("EXTR1", "EXTR", 0), Part("DRILL1", "DRILL", 30));
            data.set(new DataKey("", "INSUNIT"), lUnit.kCentimeter);
            var vm = Editor(data, out Ename source);
            vm.SetSelection(vm.CurrentAssemblyVM.Parts.First(p => p.Name == "DRILL1"));
            Application.SetSystemVariable("INSUNITS", (short)6);
            try
            {
                Matrix3d m = null;
                // A cancel leaves DRILL1 at 30.
                Assert.False(Locate(vm, Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel));
                Assert.True(Read(source).get(new DataKey("DRILL1", "MTX"), ref m));
                Assert.Equal(30, m.translation().x, 9);

                // 1 m in the drawing is 100 cm in the assembly
                Assert.True(Locate(vm, new Vector3d(1, 0, 0)));
                Assert.True(Read(source).get(new DataKey("DRILL1", "MTX"), ref m));
                // 30 + 100 = 130.
                Assert.Equal(130, m.translation().x, 9);
            }
            finally
            {
                // Undone in finally even when an assert fails, so later tests do not run in
                // metres.
                Application.SetSystemVariable("INSUNITS", null);
            }
        }
    }

    /// <summary>The 3D panel command (ATH_C3D_PANEL) behind its licence check: panels made in the fields of a frame.</summary>
    [Collection("Host")]
    public class C3dPanelTests : IDisposable
    {
        /// <summary>
        /// The Windows message for a left button press, sent to a marker as the click.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x0201;

        /// <summary>
        /// Empties the pick queue and opens a drawing if none is active, as the editor tests do.
        /// </summary>
        public C3dPanelTests()
        {
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Clear();
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                Application.DocumentManager.Add("Drawing1.dwg");
            }
        }

        public void Dispose()
        {
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Clear();
        }

        /// <summary>The library picker: gives the panel type it was made with.</summary>
        private class PanelPicker : ILibLoadCmd
        {
            private readonly Ename _PanelType;

            public PanelPicker(Ename panelType)
            {
                _PanelType = panelType;
            }

            /// <summary>
            /// Ignores library type, filter and preselection, and always returns the panel type it
            /// was made with.
            /// </summary>
            public Ename SelectDefinition(LibraryType libType, LibraryObjectType typeFilter, Ename preSelection) => _PanelType;

            /// <summary>
            /// Imports nothing.
            /// </summary>
            public bool ImportDefinitions(Ath_CSharp.Models.Libs.Library targetLibrary) => false;
        }

        /// <summary>The user clicks the field's marker while the prompt waits (the pick itself hits no object).</summary>
        private class ClickOn : IEnumerable<ObjectId>
        {
            /// <summary>
            /// Called only when the prompt enumerates this answer, so the marker is looked up after
            /// the command has drawn it, not when the answer is queued.
            /// </summary>
            private readonly Func<Autodesk.AutoCAD.GraphicsInterface.Transient> _Target;

            public ClickOn(Func<Autodesk.AutoCAD.GraphicsInterface.Transient> target)
            {
                _Target = target;
            }

            public IEnumerator<ObjectId> GetEnumerator()
            {
                // The click is sent, then the sequence ends with no ids, so the pick itself
                // selects nothing.
                Autodesk.AutoCAD.GraphicsInterface.TransientManager.SendDeviceInput(_Target(), WM_LBUTTONDOWN);
                yield break;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// Keys and values alternate; with an odd count, reading the last key's value throws. The
        /// new store object's id is returned.
        /// </summary>
        private static Ename Record(params object[] keysAndValues)
        {
            var data = new DataItem();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                data.set(keysAndValues[i], keysAndValues[i + 1]);
            }
            return ObjectStore.Create(data);
        }

        /// <summary>
        /// Four edges, each a vertex from its start to its end point, running counter-clockwise:
        /// Square(100) gives (0,0)-(100,0)-(100,100)-(0,100) and back to (0,0).
        /// </summary>
        private static VertexArray Square(double size)
        {
            var a = new Point3d(0, 0);
            var b = new Point3d(size, 0);
            var c = new Point3d(size, size);
            var d = new Point3d(0, size);
            return new VertexArray(new Vertex(a, b)).append(new Vertex(b, c)).append(new Vertex(c, d)).append(new Vertex(d, a));
        }

        /// <summary>
        /// Adds a bar entity to the current space. After the commit, so the entity exists, it types
        /// it BAR and points its TOP at the frame, which leads a pick on the bar to the frame's
        /// fields.
        /// </summary>
        private static ObjectId Bar(Ename frame)
        {
            var bar = new Entity("ATH_BAR");
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                ObjectId id = space.AppendEntity(bar);
                tr.AddNewlyCreatedDBObject(bar, true);
                tr.Commit();
                using (var p = DtaFilePointer.open(DtaType.LINE, DtaFilePointer.kReadWrite, new Ename(id)))
                {
                    p.set("TYPE", "BAR");
                    p.set("TOP", frame);
                }
                return id;
            }
        }

        /// <summary>What Run does after the licence check: the prompt steps, then the panels in one transaction (1 when made, 0 when cancelled or aborted).</summary>
        private static int RunBehindLicence(C3dPanelCmd command)
        {
            // Runs the nested CommandState machine from SelectPanel, feeding each state
            // HandleState returns back in, until it reaches Apply or Cancel. The 100-step cap ends
            // a loop that reaches neither, which then counts like a cancel.
            Type type = typeof(C3dPanelCmd);
            MethodInfo step = type.GetMethod("HandleState", BindingFlags.NonPublic | BindingFlags.Instance);
            object state = Enum.Parse(type.GetNestedType("CommandState", BindingFlags.NonPublic), "SelectPanel");
            for (int i = 0; i < 100 && state.ToString() != "Apply" && state.ToString() != "Cancel"; i++)
            {
                state = step.Invoke(command, new[] { state });
            }
            if (state.ToString() != "Apply")
            {
                return 0;
            }
            // CreatePanels runs in one transaction. Reflection wraps any exception it throws in
            // TargetInvocationException, and aborting rolls back every panel made before the
            // failure.
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                try
                {
                    type.GetMethod("CreatePanels", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, null);
                    tr.Commit();
                    return 1;
                }
                catch (TargetInvocationException)
                {
                    tr.Abort();
                    return 0;
                }
            }
        }

        /// <summary>
        /// A field without a PANEL key gives an empty array rather than null.
        /// </summary>
        private static Ename[] PanelsOf(Ename field)
        {
            Ename[] panels = null;
            using (var p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kRead, field))
            {
                p.get("PANEL", ref panels);
            }
            return panels ?? new Ename[0];
        }

        [Fact]
        public void PanelsAreMadeInTheNeighbouringFieldsLeftSelected()
        {
            // axis1 is the bar, so field1 and field2 lie next to it; field3 lies between the other
            // two axes and already holds a panel of this type.
            Ename panelType = Record("TYPE", "PANEL");
            Ename axis2 = Record("TYPE", "AXIS"), axis3 = Record("TYPE", "AXIS");
            Ename frame = ObjectStore.Create(new DataItem());
            ObjectId barId = Bar(frame);
            var axis1 = new Ename(barId);
            Ename field1 = Record("LIM", new[] { axis1, axis2 }, "VL", Square(1000));
            // field2 is lifted 3000 in z.
            Ename field2 = Record("LIM", new[] { axis1, axis3 }, "VL", Square(500), "MTX", new Matrix3d().setToTranslation(new Vector3d(0, 0, 3000)));
            Ename field3 = Record("LIM", new[] { axis2, axis3 }, "VL", Square(800), "PANEL", new[] { panelType });
            using (var p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kReadWrite, frame))
            {
                p.set("TYPE", "PLAN");
                p.set("BOT", new[] { field1, field2, field3 });
            }
            // Run returns 0 here, so the prompt steps and panel creation are driven through
            // RunBehindLicence.
            var command = new C3dPanelCmd(new PanelPicker(panelType));
            Assert.Equal(0, command.Run("~_C3D_PANEL"));

            // the markers stand where the fields are; the second field's marker is clicked off
            Func<Autodesk.AutoCAD.GraphicsInterface.Transient> secondMarker = () => Autodesk.AutoCAD.GraphicsInterface.TransientManager.Transients
                .OfType<SelectableTransient>().Last();
            // Answers in order: the bar, the keyword for neighbouring fields, a click that
            // deselects field2's marker, and the keyword to apply.
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(barId);
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue("ANgrenzende");
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(new ClickOn(secondMarker));
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue("Übernehmen");
            Assert.Equal(1, RunBehindLicence(command));

            // Only field1 gets a new panel; field3 keeps the one it had, and field2 gets none.
            Ename panel = Assert.Single(PanelsOf(field1));
            Assert.Empty(PanelsOf(field2));
            Assert.Equal(panelType, Assert.Single(PanelsOf(field3)));
            Ename def = null, placedIn = null;
            string side = null;
            using (var p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kRead, panel))
            {
                p.get("DEF", ref def);
                p.get("FIELD", ref placedIn);
                p.get("SIDE", ref side);
            }
            Assert.Equal(panelType, def);
            Assert.Equal(field1, placedIn);
            Assert.Equal("W", side);
            // The markers are removed once the command finishes.
            Assert.Empty(Autodesk.AutoCAD.GraphicsInterface.TransientManager.Transients);
        }

        [Fact]
        public void AnUnsuitablePickIsAskedAgainAndASingleFreeFieldIsFilledAtOnce()
        {
            Ename panelType = Record("TYPE", "PANEL");
            Ename frame = ObjectStore.Create(new DataItem());
            ObjectId barId = Bar(frame);
            Ename field = Record("LIM", new[] { new Ename(barId) }, "VL", Square(100));
            using (var p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kReadWrite, frame))
            {
                p.set("TYPE", "PLAN");
                p.set("BOT", new[] { field });
            }
            // A plain line that belongs to no frame.
            ObjectId other;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                var line = new Line(HostPoint.Origin, new HostPoint(1, 0, 0));
                other = space.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
            }
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            var command = new C3dPanelCmd(new PanelPicker(panelType));

            // The line is refused with a message and the prompt asks again; then come the bar and
            // the keyword for all fields. With one free field, the panel is made without an apply
            // keyword.
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(other);
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(barId);
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue("ALle");
            Assert.Equal(1, RunBehindLicence(command));
            Assert.Contains(editor.Messages, m => m.StartsWith("Objekt nicht geeignet"));
            Assert.Single(PanelsOf(field));

            // the frame is full now: the bar is refused until the prompt is cancelled
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(barId);
            // The bar is refused again for a full frame, and with no further answer the run ends
            // with 0.
            Assert.Equal(0, RunBehindLicence(new C3dPanelCmd(new PanelPicker(panelType))));
        }

        [Fact]
        public void AnAbortedRunKeepsNoPanel()
        {
            Ename panelType = Record("TYPE", "PANEL");
            Ename frame = ObjectStore.Create(new DataItem());
            ObjectId barId = Bar(frame);
            // Two free fields next to the bar, so two panels would be made.
            Ename field1 = Record("LIM", new[] { new Ename(barId) }, "VL", Square(100));
            Ename field2 = Record("LIM", new[] { new Ename(barId) }, "VL", Square(200));
            using (var p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kReadWrite, frame))
            {
                p.set("TYPE", "PLAN");
                p.set("BOT", new[] { field1, field2 });
            }
            // the second panel cannot be made
            Func<ResultBuffer, object> make = Application.LispFunctions["ath_c3d_panel_make"];
            var made = new List<ObjectId>();
            // Wraps the panel-making Lisp function: the first call is passed on and its id kept,
            // and any later call throws, which fails CreatePanels.
            Application.LispFunctions["ath_c3d_panel_make"] = args =>
            {
                if (made.Count > 0)
                {
                    throw new InvalidOperationException("no panel");
                }
                made.Add((ObjectId)make(args));
                return made[0];
            };
            try
            {
                Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue(barId);
                Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue("ALle");
                Autodesk.AutoCAD.EditorInput.Editor.Answers.Enqueue("Übernehmen");
                Assert.Equal(0, RunBehindLicence(new C3dPanelCmd(new PanelPicker(panelType))));
            }
            finally
            {
                // Puts the original function back even when an assert fails, so later tests make
                // panels normally.
                Application.LispFunctions["ath_c3d_panel_make"] = make;
            }

            // The first panel was made but is no longer valid after the abort, and neither field
            // keeps a reference to it.
            Assert.False(Assert.Single(made).IsValid);
            Assert.Empty(PanelsOf(field1));
            Assert.Empty(PanelsOf(field2));
        }
    }
}
