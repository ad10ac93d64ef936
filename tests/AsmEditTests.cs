using System;
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.AsmDefEditor;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.VMs.AsmDefEditor;
using Ath_Net;
using Cpl_Net;
using RalvoNor.VMs;
using Xunit;
using ReturnCode = Ath_CSharp.VMs.AsmDefEditor.AsmDefEditorVM.ReturnCode;

namespace Tests
{
    /// <summary>The assembly definition editor (ATH_BGR_EDIT_STD): its view model below the dialog.</summary>
    [Collection("Host")]
    public class AsmEditTests : IDisposable
    {
        public AsmEditTests()
        {
            Clear();
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("Drawing1.dwg");
            }
        }

        public void Dispose()
        {
            Clear();
            Main.editObjRelease("BGR");
        }

        private static void Clear()
        {
            AsmDefEditorVM.MessageBoxAnswers.Clear();
            LspDlg.SelectAnswers.Clear();
            LspFcn.ObjEditAnswers.Clear();
            Autodesk.AutoCAD.EditorInput.Editor.Answers.Clear();
        }

        /// <summary>Assembly data: its name and library id, then components (name, type, translation x).</summary>
        private static DataItem Assembly(string name, Ename lib, params Tuple<string, string, double>[] parts)
        {
            DataItem data = AsmDefReader.GetDefaultData();
            data.set(new DataKey("", "NAME"), name);
            data.set(new DataKey("", "OBJ"), lib);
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
            id = id ?? Main.NewEngineObject();
            using (var p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, id))
            {
                p.set(null, data);
            }
            return id;
        }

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
            source = null;
            Main.editObj(ref source, "BGR", true);
            Record(data, source);
            var reader = new AsmDefReader(source);
            return new AsmDefEditorACADVM(reader, reader.ReadFromSource()) { WindowHandle = new IntPtr(1), HelpTopic = "~_BGR_EDIT_STD" };
        }

        [Fact]
        public void PartsAddedMovedAndRemovedAreWrittenBackToTheEditObject()
        {
            var vm = Editor(Assembly("A", null, Part("EXTR1", "EXTR", 5)), out Ename source);
            Assert.Equal("A", vm.CurrentAssemblyVM.Model.Name);
            Assert.Equal(5, vm.CurrentAssemblyVM.Parts.Single().Transformation.translation().x);

            vm.AddExtrusion();
            AssemblyPartVM added = Assert.IsType<ExtrusionVM>(vm.CurrentPartVM);
            vm.MoveSelection(new Vector3d(10, 2, 0));
            vm.SetSelection(vm.CurrentAssemblyVM.Parts.First());
            vm.RemoveSelection();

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
            data.set(new DataKey("EXTR1", "MOV"), new Vector3d(0, 7, 0));
            var vm = Editor(data, out Ename source);

            Assert.Equal(7, vm.CurrentAssemblyVM.Parts.Single().Transformation.translation().y);
            Assert.Equal(AsmDefEditorACADVM.GetMessage(AssemblyStatus.TransformationChanged).ToString(), vm.ErrorMessage);
            Assert.True(vm.ModelWasChanged);

            data.set(new DataKey("", "VARIANTS"), true);
            var e = Assert.Throws<AssemblyNotSupportedException>(() => new AsmDefReader(source).ReadFrom(data));
            Assert.Equal(AssemblyStatus.ContainsVariants, e.Reason);
        }

        [Fact]
        public void AnOccurrenceThatWouldContainTheAssemblyItselfIsRefused()
        {
            Ename libA = Main.NewEngineObject();
            Ename libB = Main.NewEngineObject();
            DataItem b = Assembly("B", libB, Part("BGR1", "BGR", 0));
            b.set(new DataKey("BGR1", "BGR"), libA);
            Record(b, libB);
            Record(Assembly("A", libA), libA);
            var vm = Editor(Read(libA), out Ename source);

            LspDlg.SelectAnswers.Enqueue(libB);
            vm.AddOccurence<CompoundOccurence>();
            Assert.Empty(vm.CurrentAssemblyVM.Parts);
            Assert.Equal("Baugruppe darf sich nicht selbst enthalten", vm.ErrorMessage);

            Ename libC = Record(Assembly("C", null, Part("EXTR1", "EXTR", 0)));
            LspDlg.SelectAnswers.Enqueue(libC);
            vm.AddOccurence<CompoundOccurence>();
            var occurrence = Assert.IsType<AssemblyOccurrenceVM>(vm.CurrentAssemblyVM.Parts.Single());
            Assert.Equal("EXTR1", occurrence.Parts.Single().Name);

            // the definition it refers to opens in the editor (the edit object takes its data)
            vm.OpenReference(occurrence);
            Assert.Equal("A", vm.CurrentAssemblyVM.Model.Name);
            AsmDefEditorVM.MessageBoxAnswers.Enqueue(ReturnCode.Yes);
            vm.OpenReference(occurrence);
            Assert.Equal("C", vm.CurrentAssemblyVM.Model.Name);
            Ename lib = null;
            Assert.True(Read(source).get(new DataKey("", "OBJ"), ref lib));
            Assert.Equal(libC, lib);
        }

        [Fact]
        public void InsertLeavesTheParametersInTheConfigurationAndClosesTheDialog()
        {
            var vm = Editor(Assembly("A", null, Part("EXTR1", "EXTR", 0)), out Ename source);
            object closedWith = null;
            vm.CompleteAction = o => closedWith = o;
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
                Assert.Equal("~\\~_BGR_EDIT_STD", help);
            }
            finally
            {
                Main.cfgSet("*BGR_INSERT*", null);
            }
        }

        [Fact]
        public void EditingAPartTakesTheDialogAnswerAndACancelledDialogChangesNothing()
        {
            var vm = Editor(Assembly("A", null, Part("DRILL1", "DRILL", 0)), out Ename source);
            vm.SetSelection(vm.CurrentAssemblyVM.Parts.Single());

            LspFcn.ObjEditAnswers.Enqueue(null);
            vm.EditSelection();
            double dia = 0;
            Assert.False(Read(source).get(new DataKey("DRILL1", "DIA"), ref dia));
            var answer = new DataItem();
            answer.set("DIA", 12.0);
            LspFcn.ObjEditAnswers.Enqueue(answer);
            vm.EditSelection();
            Assert.True(Read(source).get(new DataKey("DRILL1", "DIA"), ref dia));
            Assert.Equal(12.0, dia);
            Assert.True(vm.ModelWasChanged);
        }
    }
}
