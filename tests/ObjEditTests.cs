using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ath_CSharp.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;
using PLATIUM.Model.Data.Objects;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using RalvoNor.GUI;
using RalvoNor.VMs;
using Xunit;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

namespace Tests
{
    /// <summary>
    /// The five object editors below their dialog: the view model on its definition, its settings through the
    /// platform functionality, and the write-back an accepted dialog leads to.
    /// </summary>
    [Collection("Host")]
    public class ObjEditTests : IDisposable
    {
        private static readonly string[] _Sections =
        {
            "*HZ_DICHT*", "*HZ_DM*", "*HZ_FOLIE*", "*HZ_SILIKON*", "*HZ_KLOTZ*", "*MAT*", "*ATH_OBJ_HATCH*", "*ATH_OBJ_LAY*",
            "*ATH_OBJ_TXT*", "*ATH_OBJ_PROP*", "*ATH_OBJ_PRESET*", "*ATH_FAV*", "*OBJ_SAVED*",
        };

        public ObjEditTests()
        {
            Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        private static void Clear()
        {
            foreach (string section in _Sections)
            {
                Main.cfgSet(section, null);
            }
            Ath_Net.MfcDlg.Answers.Clear();
            Dlg.MaterialAnswers.Clear();
            Ath_Net.LspDlg.NameAnswers.Clear();
            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Clear();
            Editor.Answers.Clear();
        }

        /// <summary>The definition as the command reads it, with the type's attributes set up as before its dialog.</summary>
        private static T Read<T>(string objType) where T : DefinitionObject
        {
            var definition = (T)Factory.ReadDefinition(objType);
            using (var attributes = new AttributeMgr(objType))
            {
                attributes.init();
            }
            return definition;
        }

        private static object Attribute(string objType, string name)
        {
            return Main.cfgGet(new object[] { "*HZ_" + objType + "*", "GEN", name })?.Value;
        }

        /// <summary>Closes the dialog with OK and does what the command does with an accepted result.</summary>
        private static void Accept(EditObjectVM vm)
        {
            int code = -1;
            vm.CompleteAction = o => code = (int)o;
            vm.CmdOk.Execute(null);
            Assert.Equal((int)CommandVM.ResultTypes.Accepted, code);
            Factory.WriteDefinition(vm.DataObject);
        }

        private static DataItem Answer(params object[] keysAndValues)
        {
            var answer = new DataItem();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                answer.set(keysAndValues[i], keysAndValues[i + 1]);
            }
            return answer;
        }

        [Fact]
        public void GasketEditsAreWrittenBackWhenAccepted()
        {
            var vm = new GasketObjectEditAcadVM(Read<AthGasketDefinition>("DICHT")) { AllowInteraction = true };
            Assert.Equal(Enum.GetValues(typeof(FormType)).Length, vm.FormTypes.Count);
            Assert.Equal(new List<LayerHatchType> { LayerHatchType.SYSTEM, LayerHatchType.MATERIAL, LayerHatchType.PROJECT }, vm.LayerHatchTypes.ConvertAll(t => t.Item1));

            vm.FormType = FormType.Outline;
            vm.CurrentViewDirection = PLATIUM.ViewModels.GdxFolder.ViewDirection.SimpleFront;
            Assert.NotNull(vm.Preview);
            vm.HatchType = LayerHatchType.MATERIAL;
            vm.LayerType = LayerHatchType.PROJECT;
            vm.DetermineOnScreen = true;
            Assert.False(vm.isHatchEnable);
            Assert.False(vm.HeightWeightEnable);
            Accept(vm);

            var stored = Read<AthGasketDefinition>("DICHT");
            Assert.Equal(FormType.Outline, stored.FormType);
            Assert.Equal(LayerHatchType.MATERIAL, stored.HatchType);
            Assert.Equal(LayerHatchType.PROJECT, stored.LayerType);
            Assert.True(stored.DetermineOnScreen);
            Assert.Equal(GeometryView.Front, stored.View);
        }

        [Fact]
        public void InsulationEditsAreWrittenBackWhenAccepted()
        {
            var vm = new InsulationObjectEditAcadVM(Read<AthInsulationDefinition>("DM"));
            Assert.Equal(Enum.GetValues(typeof(ConstructionType)).Length, vm.ConstructionTypes.Count);
            Assert.NotNull(vm.FormTypes);
            Assert.NotNull(vm.LayerHatchTypes);
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.ConstructionType = ConstructionType.Expansion;
            vm.WidthFactor = 0.8;
            vm.IsIsle = true;
            vm.DividingLines = true;
            vm.HatchType = LayerHatchType.PROJECT;
            Assert.Contains("IsCornerJointTypeVisible", changed);
            Assert.False(vm.IsCornerJointTypeVisible);
            Accept(vm);

            var stored = Read<AthInsulationDefinition>("DM");
            Assert.Equal(ConstructionType.Expansion, stored.ConstructionType);
            Assert.Equal(0.8, stored.WidthFactor);
            Assert.True(stored.IsIsle);
            Assert.True(stored.DividingLines);
            Assert.Equal(LayerHatchType.PROJECT, stored.HatchType);
        }

        [Fact]
        public void MembraneEditsAreWrittenBackWhenAccepted()
        {
            var vm = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));
            Assert.Equal(Enum.GetValues(typeof(MembraneType)).Length, vm.MembraneTypes.Count);
            Assert.NotNull(vm.FormTypes);
            Assert.NotNull(vm.LayerHatchTypes);

            vm.MembraneType = MembraneType.Layer;
            vm.FormType = FormType.Division;
            vm.LayerType = LayerHatchType.MATERIAL;
            Assert.False(vm.isHatchEnable);
            Accept(vm);

            var stored = Read<AthMembraneDefinition>("FOLIE");
            Assert.Equal(MembraneType.Layer, stored.MembraneType);
            Assert.True(stored.IsLayer);
            Assert.Equal(FormType.Division, stored.FormType);
            Assert.Equal(LayerHatchType.MATERIAL, stored.LayerType);
        }

        [Fact]
        public void SealEditsAreWrittenBackWhenAccepted()
        {
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON")) { AllowInteraction = true };
            Assert.NotNull(vm.LayerHatchTypes);

            vm.Cons = true;
            vm.VariantType = "2";
            vm.Hatch = true;
            vm.Hatch2 = true;
            vm.HatchType = LayerHatchType.PROJECT;
            vm.HatchType2 = LayerHatchType.MATERIAL;
            vm.DetermineOnScreen = true;
            Assert.False(vm.IsAngleEnable);
            // Each hatch goes to its own attribute of the type.
            Assert.Equal(2, Attribute("SILIKON", "IS_HATCH"));
            Assert.Equal(1, Attribute("SILIKON", "IS_HATCH2"));
            Accept(vm);

            var stored = Read<AthSealDefinition>("SILIKON");
            Assert.True(stored.Cons);
            Assert.Equal("2", stored.VariantType);
            Assert.True(stored.Hatch && stored.Hatch2 && stored.DetermineOnScreen);
            Assert.Equal(LayerHatchType.PROJECT, stored.HatchType);
            Assert.Equal(LayerHatchType.MATERIAL, stored.HatchType2);
        }

        [Fact]
        public void SpacerEditsAreWrittenBackWhenAccepted()
        {
            var vm = new SpacerObjectEditAcadVM(Read<AthSpacerDefinition>("KLOTZ")) { AllowInteraction = true };
            Assert.NotNull(vm.FormTypes);
            Assert.NotNull(vm.LayerHatchTypes);

            vm.FormType = FormType.Fill;
            Assert.False(vm.isHatchEnable);
            vm.FormType = FormType.Surface;
            Assert.True(vm.isHatchEnable);
            vm.HatchType = LayerHatchType.MATERIAL;
            vm.LayerType = LayerHatchType.SYSTEM;
            vm.DetermineOnScreen = true;
            Accept(vm);

            var stored = Read<AthSpacerDefinition>("KLOTZ");
            Assert.Equal(FormType.Surface, stored.FormType);
            Assert.Equal(LayerHatchType.MATERIAL, stored.HatchType);
            Assert.True(stored.DetermineOnScreen);
        }

        [Fact]
        public void WithoutInteractionOnScreenDeterminationStaysOff()
        {
            Main.cfgSet(new object[] { "*HZ_KLOTZ*", "GEN", "SCREEN" }, 1);
            var vm = new SpacerObjectEditAcadVM(Read<AthSpacerDefinition>("KLOTZ")) { AllowInteraction = false };
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.DetermineOnScreen = true;

            Assert.False(vm.DetermineOnScreen);
            Assert.True(vm.HeightWeightEnable);
            Assert.Contains("DetermineOnScreen", changed);
            Assert.Contains("HeightWeightEnable", changed);
        }

        [Fact]
        public void CancelledEditorIsNotWrittenBack()
        {
            var vm = new GasketObjectEditAcadVM(Read<AthGasketDefinition>("DICHT"));
            int code = -1;
            vm.CompleteAction = o => code = (int)o;
            vm.FormType = FormType.Division;
            vm.CmdCancel.Execute(null);

            Assert.NotEqual((int)CommandVM.ResultTypes.Accepted, code);
            Assert.Equal(FormType.Fill, Read<AthGasketDefinition>("DICHT").FormType);
        }

        [Fact]
        public void HatchDialogSetsTheHatchAndCancelKeepsIt()
        {
            Main.cfgSet(new object[] { "*MAT*", "ALU", "HATCH" }, Answer(2, "ANSI32", 50, 0.5, 40, 2.0));
            Main.cfgSet(new object[] { "*HZ_DICHT*", "GEN", "MAT" }, "ALU");
            var vm = new GasketObjectEditAcadVM(Read<AthGasketDefinition>("DICHT"));

            // Cancelled: the dialog answers NONE, which is not taken as a hatch type.
            vm.CmdSetHatch.Execute(null);
            Assert.Equal(LayerHatchType.SYSTEM, vm.HatchType);

            // The user picks the material's hatch.
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_HATCH", 1));
            vm.CmdSetHatch.Execute(null);
            Assert.Equal(LayerHatchType.MATERIAL, vm.HatchType);
            Assert.Equal(1, Attribute("DICHT", "IS_HATCH"));
            Assert.Equal("ANSI32", Attribute("DICHT", "HPNAME"));
            Assert.Equal(2.0, Attribute("DICHT", "HPSCALE"));
        }

        [Fact]
        public void SealSecondHatchIsChosenByTheCommandParameter()
        {
            Main.cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_OWN2", 2 }, "DOTS");
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON"));

            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_HATCH2", 2));
            vm.CmdSetHatch.Execute("IsHatch2");

            Assert.Equal(LayerHatchType.PROJECT, vm.HatchType2);
            Assert.Equal(LayerHatchType.SYSTEM, vm.HatchType);
            Assert.Equal("DOTS", Attribute("SILIKON", "HPNAME2"));
            Assert.Null(Attribute("SILIKON", "HPNAME"));
        }

        [Fact]
        public void ChangingTheHatchKeepsTheOtherHatchSources()
        {
            Main.cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_SYS", 2 }, "ANSI31");
            Main.cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_OWN", 2 }, "CROSS");
            var vm = new InsulationObjectEditAcadVM(Read<AthInsulationDefinition>("DM"));

            vm.HatchType = LayerHatchType.PROJECT;
            Assert.Equal("CROSS", Attribute("DM", "HPNAME"));
            vm.HatchType = LayerHatchType.SYSTEM;

            Assert.Equal("ANSI31", Attribute("DM", "HPNAME"));
            Assert.Equal(0, Main.cfgGet(new object[] { "*ATH_OBJ_HATCH*", "IS_HATCH" }).Value);
        }

        [Fact]
        public void LayerDialogSetsTheLayerAndCancelKeepsIt()
        {
            Main.cfgSet(new object[] { "*ATH_OBJ_LAY*", "LAY_SYS", "LAYER" }, "FOLIE_SYS");
            var vm = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));

            vm.CmdSetLayer.Execute(null);
            Assert.Equal(LayerHatchType.SYSTEM, vm.LayerType);

            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_LAY", 2, new object[] { "LAY_OWN", "LAYER" }, "FOLIE_OWN"));
            vm.CmdSetLayer.Execute(null);

            Assert.Equal(LayerHatchType.PROJECT, vm.LayerType);
            Assert.Equal("FOLIE_OWN", Attribute("FOLIE", "LAYER"));

            // Back to the system layer, which the layer settings still hold.
            vm.LayerType = LayerHatchType.SYSTEM;
            Assert.Equal("FOLIE_SYS", Attribute("FOLIE", "LAYER"));
            Assert.Equal(0, Main.cfgGet(new object[] { "*ATH_OBJ_LAY*", "IS_LAY" }).Value);
        }

        [Fact]
        public void UnknownStoredHatchTypeIsRejected()
        {
            var functionality = new AcadVMFunctionality("DICHT");
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_HATCH", 7));

            Assert.Throws<Exception>(() => functionality.EditHatchSettings(false));
        }

        [Fact]
        public void LabelDialogRefreshesTheLabelOnlyWhenAccepted()
        {
            var vm = new SpacerObjectEditAcadVM(Read<AthSpacerDefinition>("KLOTZ"));
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.CmdSetLabel.Execute(null);
            Assert.DoesNotContain("ObjLabel", changed);

            Ath_Net.MfcDlg.Answers.Enqueue(Answer("TXT1", "Klotz", "TXT2", " 5 mm ", "TXT3", ""));
            vm.CmdSetLabel.Execute(null);

            Assert.Contains("ObjLabel", changed);
            Assert.Equal("Klotz 5 mm", vm.ObjLabel);
        }

        [Fact]
        public void MaterialAndItemNumberAreChosenThroughTheirDialogs()
        {
            Main.cfgSet(new object[] { "*MAT*", "ALU", "HATCH", 2 }, "ANSI32");
            Main.cfgSet(new object[] { "*HZ_DM*", "GEN", "IS_HATCH" }, 1);
            var vm = new InsulationObjectEditAcadVM(Read<AthInsulationDefinition>("DM"));

            Dlg.MaterialAnswers.Enqueue("ALU");
            vm.CmdSelectMaterial.Execute(null);
            Assert.Equal("ALU", vm.Material);
            Assert.Equal("ALU", Attribute("DM", "MAT"));
            // The material's hatch follows the new material.
            Assert.Equal("ANSI32", Attribute("DM", "HPNAME"));

            vm.CmdSelectMaterial.Execute(null);
            Assert.Equal("ALU", vm.Material);

            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Enqueue("4711");
            vm.CmdSelectItemNumber.Execute(null);
            Assert.Equal("4711", vm.ItemNumber);
        }

        [Fact]
        public void DistanceIsPickedInDrawingUnits()
        {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("Drawing1.dwg");
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", (short)5);
            try
            {
                var vm = new GasketObjectEditAcadVM(Read<AthGasketDefinition>("DICHT")) { AllowInteraction = true };
                Editor.Answers.Enqueue(2.5);
                vm.CmdGetDistance.Execute("Abstand");
                Assert.Equal(25.0, vm.Distance.Value, 6);

                Editor.Answers.Enqueue(PromptStatus.Cancel);
                vm.CmdGetDistance.Execute("Abstand");
                Assert.False(vm.Distance.IsValid);
            }
            finally
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", null);
            }
        }

        [Fact]
        public void TemplatesAndFavouritesCarryTheSettings()
        {
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON"));
            vm.VariantType = "3";
            Factory.WriteDefinition(vm.DataObject);
            vm.CmdSaveTemplate.Execute(null);
            vm.CmdSaveFavorite.Execute(null);

            vm.VariantType = "1";
            Factory.WriteDefinition(vm.DataObject);
            vm.CmdUseTemplate.Execute(null);
            Assert.Equal("3", vm.VariantType);

            Main.cfgSet(new object[] { "*HZ_SILIKON*", "GEN", "VAR" }, "2");
            vm.CmdRestoreFavorite.Execute(null);
            Assert.Equal("3", vm.VariantType);
        }

        [Fact]
        public void SavedDefinitionIsRestoredByName()
        {
            var vm = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));
            vm.MembraneType = MembraneType.Layer;
            Factory.WriteDefinition(vm.DataObject);

            Assert.False(vm.PlatformFunctionality.Save());
            Ath_Net.LspDlg.NameAnswers.Enqueue("Schicht A");
            Assert.True(vm.PlatformFunctionality.SaveAs());

            vm.MembraneType = MembraneType.Foil;
            Factory.WriteDefinition(vm.DataObject);
            vm.CmdRestore.Execute(null);
            Assert.Equal(MembraneType.Foil, vm.MembraneType);

            Ath_Net.LspDlg.NameAnswers.Enqueue("Schicht A");
            vm.CmdRestore.Execute(null);
            Assert.Equal(MembraneType.Layer, vm.MembraneType);
        }

        [Fact]
        public void PickedObjectGivesItsSettings()
        {
            var documents = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (documents.MdiActiveDocument == null)
            {
                documents.Add("Drawing1.dwg");
            }
            Database db = documents.MdiActiveDocument.Database;
            ObjectId id = db.AddDBObject(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            DtaFilePointer.open(DtaType.ENTITY, DtaFilePointer.kReadWrite, new Ename(id)).set("GEN", Answer("VAR", "2", "CONS", 1));
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON")) { AllowInteraction = true };

            Editor.Answers.Enqueue(PromptStatus.Cancel);
            vm.CmdSelectObject.Execute(null);
            Assert.Equal("1", vm.VariantType);

            Editor.Answers.Enqueue(id);
            vm.CmdSelectObject.Execute(null);
            Assert.Equal("2", vm.VariantType);
            Assert.True(vm.Cons);
            Assert.Equal("2", Attribute("SILIKON", "VAR"));
        }
    }
}
