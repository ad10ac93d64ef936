/*
 * Tests the edit view models of five object types (gasket, insulation, membrane, seal, spacer)
 * against the configuration store that Main.cfgGet and Main.cfgSet use. Each test seeds
 * configuration sections and builds a view model on the definition Read returns. It then drives
 * the model's properties and commands, with answers queued for the dialogs and editor prompts.
 * Accept closes the model, and the test re-reads the definition and the type attributes to check
 * what was written. Clear runs in both the constructor and Dispose, so every test starts and ends
 * on emptied sections and queues. The "Host" collection keeps these tests from running in parallel
 * with others in that collection.
 */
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
        /// <summary>
        /// The sections the tests write, directly or through the view models. Clear empties each
        /// one, so a section written by a test but left off this list would carry its values into
        /// the next test.
        /// </summary>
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
                // Writing null discards whatever an earlier test stored under the section.
                Main.cfgSet(section, null);
            }
            // Each queue hands its answers to a dialog or prompt in order. An answer left over
            // would be taken by the first matching dialog of the next test.
            Ath_Net.MfcDlg.Answers.Clear();
            Dlg.MaterialAnswers.Clear();
            Ath_Net.LspDlg.NameAnswers.Clear();
            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Clear();
            Editor.Answers.Clear();
        }

        /// <summary>The definition as the command reads it, with the type's attributes set up as before its dialog.</summary>
        private static T Read<T>(string objType) where T : DefinitionObject
        {
            // The cast throws if the factory returns a definition of another type. The definition
            // is read before the attributes are initialised.
            var definition = (T)Factory.ReadDefinition(objType);
            // The manager is used only for init and is disposed straight after.
            using (var attributes = new AttributeMgr(objType))
            {
                attributes.init();
            }
            return definition;
        }

        private static object Attribute(string objType, string name)
        {
            // Type attributes sit under "*HZ_<type>*" and GEN. For example, Attribute("DICHT",
            // "TXT1") reads "*HZ_DICHT*" / GEN / TXT1. The ?. yields null when cfgGet finds no
            // entry.
            return Main.cfgGet(new object[] { "*HZ_" + objType + "*", "GEN", name })?.Value;
        }

        /// <summary>Closes the dialog with OK and does what the command does with an accepted result.</summary>
        private static void Accept(EditObjectVM vm)
        {
            // Stays -1 if CompleteAction is never called, so the assert fails when OK does not
            // complete the dialog.
            int code = -1;
            vm.CompleteAction = o => code = (int)o;
            vm.CmdOk.Execute(null);
            Assert.Equal((int)CommandVM.ResultTypes.Accepted, code);
            // The definition is written only after the Accepted code is checked. The cancel test
            // relies on nothing else writing it.
            Factory.WriteDefinition(vm.DataObject);
        }

        private static DataItem Answer(params object[] keysAndValues)
        {
            var answer = new DataItem();
            // Arguments alternate key and value, and an odd count throws at i + 1. For example,
            // Answer("TXT1", "Alt", "HPNAME", "ANSI31") sets two entries. A key may be an object
            // array, as in the hatch answers, and is passed to set as it stands.
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                answer.set(keysAndValues[i], keysAndValues[i + 1]);
            }
            return answer;
        }

        [Fact]
        public void GasketEditsAreWrittenBackWhenAccepted()
        {
            // HPNAME is seeded next to the old label so the test can show that writing the label
            // leaves it in place.
            Main.cfgSet(new object[] { "*HZ_DICHT*", "GEN" }, Answer("TXT1", "Alt", "HPNAME", "ANSI31"));
            var vm = new GasketObjectEditAcadVM(Read<AthGasketDefinition>("DICHT")) { AllowInteraction = true };
            // One entry per FormType value.
            Assert.Equal(Enum.GetValues(typeof(FormType)).Length, vm.FormTypes.Count);
            // The choices come in the order SYSTEM, MATERIAL, PROJECT.
            Assert.Equal(new List<LayerHatchType> { LayerHatchType.SYSTEM, LayerHatchType.MATERIAL, LayerHatchType.PROJECT }, vm.LayerHatchTypes.ConvertAll(t => t.Item1));

            vm.FormType = FormType.Outline;
            // Stored as GeometryView.Front, as the last assert shows.
            vm.CurrentViewDirection = PLATIUM.ViewModels.GdxFolder.ViewDirection.SimpleFront;
            Assert.NotNull(vm.Preview);
            vm.HatchType = LayerHatchType.MATERIAL;
            vm.LayerType = LayerHatchType.PROJECT;
            vm.DetermineOnScreen = true;
            // Both inputs are off once the outline form and on-screen determination are set.
            Assert.False(vm.isHatchEnable);
            Assert.False(vm.HeightWeightEnable);
            // The label dialog returns TXT1 = "Dichtung", which the attribute asserts below read
            // back.
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("TXT1", "Dichtung"));
            vm.CmdSetLabel.Execute(null);
            Accept(vm);

            // The label the dialog's function wrote and the attributes nobody touched stay after OK.
            Assert.Equal("Dichtung", Attribute("DICHT", "TXT1"));
            Assert.Equal("ANSI31", Attribute("DICHT", "HPNAME"));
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
            // The old hatch name, which the hatch dialog's answer must replace.
            Main.cfgSet(new object[] { "*HZ_DM*", "GEN", "HPNAME" }, "ANSI31");
            var vm = new InsulationObjectEditAcadVM(Read<AthInsulationDefinition>("DM"));
            Assert.Equal(Enum.GetValues(typeof(ConstructionType)).Length, vm.ConstructionTypes.Count);
            Assert.NotNull(vm.FormTypes);
            Assert.NotNull(vm.LayerHatchTypes);
            var changed = new List<string>();
            // Collects the names of the properties the model reports as changed, so the test can
            // check which notifications the hatch command raises.
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.ConstructionType = ConstructionType.Expansion;
            vm.WidthFactor = 0.8;
            vm.IsIsle = true;
            vm.DividingLines = true;
            // IS_HATCH 2 picks the project hatch, with NET3 as its own entry under HATCH_OWN / 2.
            // The stored HatchType below is therefore PROJECT and HPNAME is NET3.
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_HATCH", 2, new object[] { "HATCH_OWN", 2 }, "NET3"));
            vm.CmdSetHatch.Execute(null);
            // Setting the hatch also raises a change of the corner joint's visibility, which ends
            // up false.
            Assert.Contains("IsCornerJointTypeVisible", changed);
            Assert.False(vm.IsCornerJointTypeVisible);
            Accept(vm);

            Assert.Equal("NET3", Attribute("DM", "HPNAME"));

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
            // The material PE carries its own layer, FO_EIGEN, while the type's attributes start
            // with FO_ALT.
            Main.cfgSet(new object[] { "*MAT*", "PE", "LAYER" }, "FO_EIGEN");
            Main.cfgSet(new object[] { "*HZ_FOLIE*", "GEN" }, Answer("MAT", "PE", "LAYER", "FO_ALT"));
            var vm = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));
            Assert.Equal(Enum.GetValues(typeof(MembraneType)).Length, vm.MembraneTypes.Count);
            Assert.NotNull(vm.FormTypes);
            Assert.NotNull(vm.LayerHatchTypes);

            vm.MembraneType = MembraneType.Layer;
            vm.FormType = FormType.Division;
            // Choosing the material's layer makes LAYER FO_EIGEN, as asserted after Accept.
            vm.LayerType = LayerHatchType.MATERIAL;
            Assert.False(vm.isHatchEnable);
            // The template is saved while the form is still Division. The form is then changed to
            // Outline before OK, so the stored definition and the template differ.
            vm.CmdSaveTemplate.Execute(null);
            vm.FormType = FormType.Outline;
            Accept(vm);

            var stored = Read<AthMembraneDefinition>("FOLIE");
            Assert.Equal(MembraneType.Layer, stored.MembraneType);
            // IsLayer follows MembraneType.Layer.
            Assert.True(stored.IsLayer);
            Assert.Equal(FormType.Outline, stored.FormType);
            Assert.Equal(LayerHatchType.MATERIAL, stored.LayerType);
            Assert.Equal("FO_EIGEN", Attribute("FOLIE", "LAYER"));

            // The template holds the settings as they were when it was saved.
            var again = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));
            // Restoring the template brings back Division, not the Outline that was accepted.
            again.CmdUseTemplate.Execute(null);
            Assert.Equal(MembraneType.Layer, again.MembraneType);
            Assert.Equal(FormType.Division, again.FormType);
            Assert.Equal("FO_EIGEN", Attribute("FOLIE", "LAYER"));
        }

        [Fact]
        public void SealEditsAreWrittenBackWhenAccepted()
        {
            // The second hatch name starts as ALT, which the second hatch dialog must replace.
            Main.cfgSet(new object[] { "*HZ_SILIKON*", "GEN", "HPNAME2" }, "ALT");
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON")) { AllowInteraction = true };
            Assert.NotNull(vm.LayerHatchTypes);

            vm.Cons = true;
            vm.VariantType = "2";
            vm.Hatch = true;
            vm.Hatch2 = true;
            vm.HatchType = LayerHatchType.MATERIAL;
            // IS_HATCH2 2 with own entry DOTS under HATCH_OWN2 / 2.
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_HATCH2", 2, new object[] { "HATCH_OWN2", 2 }, "DOTS"));
            // The parameter "IsHatch2" routes the dialog to the second hatch. The first hatch
            // keeps the MATERIAL choice, stored as IS_HATCH 1.
            vm.CmdSetHatch.Execute("IsHatch2");
            vm.DetermineOnScreen = true;
            // The angle input is off once on-screen determination is on.
            Assert.False(vm.IsAngleEnable);
            Accept(vm);

            // Each hatch goes to its own attributes of the type.
            Assert.Equal(1, Attribute("SILIKON", "IS_HATCH"));
            Assert.Equal(2, Attribute("SILIKON", "IS_HATCH2"));
            Assert.Equal("DOTS", Attribute("SILIKON", "HPNAME2"));
            // No HPNAME is written for the first hatch, although IS_HATCH is.
            Assert.Null(Attribute("SILIKON", "HPNAME"));

            var stored = Read<AthSealDefinition>("SILIKON");
            Assert.True(stored.Cons);
            Assert.Equal("2", stored.VariantType);
            Assert.True(stored.Hatch && stored.Hatch2 && stored.DetermineOnScreen);
            Assert.Equal(LayerHatchType.MATERIAL, stored.HatchType);
            // The second hatch is PROJECT after the dialog answered 2.
            Assert.Equal(LayerHatchType.PROJECT, stored.HatchType2);
        }

        [Fact]
        public void SpacerEditsAreWrittenBackWhenAccepted()
        {
            // The material ALU's hatch entry holds ANSI32, 0.5 and 2.0 under the keys 2, 50 and
            // 40. After Accept with the material hatch chosen, they appear as HPNAME, HPANG and
            // HPSCALE.
            Main.cfgSet(new object[] { "*MAT*", "ALU", "HATCH" }, Answer(2, "ANSI32", 50, 0.5, 40, 2.0));
            // The type starts with other values (ALT, scale 1.0), so the asserts show the
            // material's values replacing them.
            Main.cfgSet(new object[] { "*HZ_KLOTZ*", "GEN" }, Answer("MAT", "ALU", "HPNAME", "ALT", "HPSCALE", 1.0));
            var vm = new SpacerObjectEditAcadVM(Read<AthSpacerDefinition>("KLOTZ")) { AllowInteraction = true };
            Assert.NotNull(vm.FormTypes);
            Assert.NotNull(vm.LayerHatchTypes);

            // A Fill form disables the hatch and a Surface form enables it again.
            vm.FormType = FormType.Fill;
            Assert.False(vm.isHatchEnable);
            vm.FormType = FormType.Surface;
            Assert.True(vm.isHatchEnable);
            vm.HatchType = LayerHatchType.MATERIAL;
            vm.LayerType = LayerHatchType.SYSTEM;
            vm.DetermineOnScreen = true;
            Accept(vm);

            Assert.Equal("ANSI32", Attribute("KLOTZ", "HPNAME"));
            Assert.Equal(0.5, Attribute("KLOTZ", "HPANG"));
            Assert.Equal(2.0, Attribute("KLOTZ", "HPSCALE"));
            var stored = Read<AthSpacerDefinition>("KLOTZ");
            Assert.Equal(FormType.Surface, stored.FormType);
            Assert.Equal(LayerHatchType.MATERIAL, stored.HatchType);
            Assert.True(stored.DetermineOnScreen);
        }

        [Fact]
        public void EditorHelpAndTitleAreTheCommandsOwn()
        {
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON")) { HelpTopic = "~_SEAL", WindowTitle = "Versiegelung" };
            // The call goes through the base NetBase.VMs.CommandVM type. This checks that the
            // topic and title set on the seal model reach the base.
            NetBase.VMs.CommandVM window = vm;

            window.HelpAction();

            // LastTopic records the topic the help action was last asked to show.
            Assert.Equal("~_SEAL", NetBase.VMs.General.HelpAction.LastTopic);
            Assert.Equal("Versiegelung", window.WindowTitle);
        }

        [Fact]
        public void WithoutInteractionOnScreenDeterminationStaysOff()
        {
            // SCREEN is seeded as on, yet without interaction the model must still keep it off.
            Main.cfgSet(new object[] { "*HZ_KLOTZ*", "GEN", "SCREEN" }, 1);
            var vm = new SpacerObjectEditAcadVM(Read<AthSpacerDefinition>("KLOTZ")) { AllowInteraction = false };
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The setter does not keep true here, but it still reports both properties as changed
            // so bound controls refresh.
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
            // Cancel completes with a code other than Accepted and nothing writes the definition.
            vm.CmdCancel.Execute(null);

            Assert.NotEqual((int)CommandVM.ResultTypes.Accepted, code);
            // Fill is what the cleared settings give, so the Division set before cancelling was
            // discarded.
            Assert.Equal(FormType.Fill, Read<AthGasketDefinition>("DICHT").FormType);
        }

        [Fact]
        public void HatchDialogSetsTheHatchAndCancelKeepsIt()
        {
            // The type uses material ALU, whose hatch holds ANSI32 and scale 2.0.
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
            Accept(vm);
            // IS_HATCH 1 stands for the material hatch, whose name and scale are copied into the
            // type.
            Assert.Equal(1, Attribute("DICHT", "IS_HATCH"));
            Assert.Equal("ANSI32", Attribute("DICHT", "HPNAME"));
            Assert.Equal(2.0, Attribute("DICHT", "HPSCALE"));
        }

        [Fact]
        public void ChangingTheHatchKeepsTheOtherHatchSources()
        {
            // The system and own hatch entries under key 2 give two distinct names to switch
            // between.
            Main.cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_SYS", 2 }, "ANSI31");
            Main.cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_OWN", 2 }, "CROSS");
            var vm = new InsulationObjectEditAcadVM(Read<AthInsulationDefinition>("DM"));

            // Setting the hatch type writes HPNAME at once, without Accept: PROJECT takes the
            // HATCH_OWN entry CROSS.
            vm.HatchType = LayerHatchType.PROJECT;
            Assert.Equal("CROSS", Attribute("DM", "HPNAME"));
            // Switching back to SYSTEM writes ANSI31 and sets IS_HATCH in the hatch section to 0.
            vm.HatchType = LayerHatchType.SYSTEM;

            Assert.Equal("ANSI31", Attribute("DM", "HPNAME"));
            Assert.Equal(0, Main.cfgGet(new object[] { "*ATH_OBJ_HATCH*", "IS_HATCH" }).Value);
        }

        [Fact]
        public void LayerDialogSetsTheLayerAndCancelKeepsIt()
        {
            Main.cfgSet(new object[] { "*ATH_OBJ_LAY*", "LAY_SYS", "LAYER" }, "FOLIE_SYS");
            var vm = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));

            // With no answer queued the dialog is cancelled and the layer stays SYSTEM.
            vm.CmdSetLayer.Execute(null);
            Assert.Equal(LayerHatchType.SYSTEM, vm.LayerType);

            // IS_LAY 2 picks the project layer, with FOLIE_OWN under LAY_OWN / LAYER. It is
            // written to LAYER immediately.
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_LAY", 2, new object[] { "LAY_OWN", "LAYER" }, "FOLIE_OWN"));
            vm.CmdSetLayer.Execute(null);

            Assert.Equal(LayerHatchType.PROJECT, vm.LayerType);
            Assert.Equal("FOLIE_OWN", Attribute("FOLIE", "LAYER"));

            // Back to the system layer, which the layer settings still hold.
            vm.LayerType = LayerHatchType.SYSTEM;
            Accept(vm);
            Assert.Equal("FOLIE_SYS", Attribute("FOLIE", "LAYER"));
            // IS_LAY 0 marks the system layer in the layer section.
            Assert.Equal(0, Main.cfgGet(new object[] { "*ATH_OBJ_LAY*", "IS_LAY" }).Value);
        }

        [Fact]
        public void UnknownStoredHatchTypeIsRejected()
        {
            // The functionality is built for DICHT directly, without a view model.
            var functionality = new AcadVMFunctionality("DICHT");
            // 7 is none of the values the other tests use (0, 1, 2).
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("IS_HATCH", 7));

            // Assert.Throws requires exactly Exception, not a derived type.
            Assert.Throws<Exception>(() => functionality.EditHatchSettings(false));
        }

        [Fact]
        public void LabelDialogRefreshesTheLabelOnlyWhenAccepted()
        {
            var vm = new SpacerObjectEditAcadVM(Read<AthSpacerDefinition>("KLOTZ"));
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // With no answer queued the dialog is cancelled and no ObjLabel change is reported.
            vm.CmdSetLabel.Execute(null);
            Assert.DoesNotContain("ObjLabel", changed);

            // The expected label shows that the blanks around " 5 mm " and the empty third line do
            // not reach it: "Klotz" and "5 mm" give "Klotz 5 mm".
            Ath_Net.MfcDlg.Answers.Enqueue(Answer("TXT1", "Klotz", "TXT2", " 5 mm ", "TXT3", ""));
            vm.CmdSetLabel.Execute(null);

            Assert.Contains("ObjLabel", changed);
            Assert.Equal("Klotz 5 mm", vm.ObjLabel);
        }

        [Fact]
        public void MaterialAndItemNumberAreChosenThroughTheirDialogs()
        {
            Main.cfgSet(new object[] { "*MAT*", "ALU", "HATCH", 2 }, "ANSI32");
            // IS_HATCH 1 ties the type's hatch to its material, so changing the material brings
            // ANSI32.
            Main.cfgSet(new object[] { "*HZ_DM*", "GEN", "IS_HATCH" }, 1);
            var vm = new InsulationObjectEditAcadVM(Read<AthInsulationDefinition>("DM"));

            Dlg.MaterialAnswers.Enqueue("ALU");
            // Only one material answer is queued. The second call gets none and leaves ALU in
            // place.
            vm.CmdSelectMaterial.Execute(null);
            vm.CmdSelectMaterial.Execute(null);
            Assert.Equal("ALU", vm.Material);

            Ath_CSharp.Dialoge.ObjOrderNewDlg.Answers.Enqueue("4711");
            vm.CmdSelectItemNumber.Execute(null);
            Assert.Equal("4711", vm.ItemNumber);
            Accept(vm);

            Assert.Equal("ALU", Attribute("DM", "MAT"));
            // The material's hatch follows the new material.
            Assert.Equal("ANSI32", Attribute("DM", "HPNAME"));
            Assert.Equal("4711", Attribute("DM", "ORDER"));
        }

        [Fact]
        public void DistanceIsPickedInDrawingUnits()
        {
            // Setting INSUNITS needs an active document.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("Drawing1.dwg");
            }
            // INSUNITS 5 is centimetres, so a picked 2.5 becomes 25.0.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", (short)5);
            try
            {
                var vm = new GasketObjectEditAcadVM(Read<AthGasketDefinition>("DICHT")) { AllowInteraction = true };
                Editor.Answers.Enqueue(2.5);
                vm.CmdGetDistance.Execute("Abstand");
                // Compared to six decimal places.
                Assert.Equal(25.0, vm.Distance.Value, 6);

                // A cancelled prompt leaves the distance invalid rather than keeping 25.
                Editor.Answers.Enqueue(PromptStatus.Cancel);
                vm.CmdGetDistance.Execute("Abstand");
                Assert.False(vm.Distance.IsValid);
            }
            finally
            {
                // Reset in finally so a failed assert does not leave the unit for later tests.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", null);
            }
        }

        [Fact]
        public void SaveAndFavouriteCarryTheEditedSettings()
        {
            Ename edited = new Ename();
            // The ename passed by ref is the one whose data is read after CmdSave to find VAR.
            Main.editObj(ref edited, "SILIKON", true);
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON"));
            vm.VariantType = "3";
            vm.CmdSave.Execute(null);
            Assert.Equal("3", DtaFilePointer.open(DtaType.kReadWriteMode, DtaFilePointer.kRead, edited, null).get("GEN").get("VAR").Value);

            vm.VariantType = "2";
            vm.CmdSaveFavorite.Execute(null);
            // The type's VAR is overwritten with 1, so restoring the favourite must bring back the
            // 2 it saved.
            Main.cfgSet(new object[] { "*HZ_SILIKON*", "GEN", "VAR" }, "1");
            vm.CmdRestoreFavorite.Execute(null);
            Assert.Equal("2", vm.VariantType);
        }

        [Fact]
        public void SavedDefinitionIsRestoredByName()
        {
            var vm = new MembraneObjectEditAcadVM(Read<AthMembraneDefinition>("FOLIE"));
            // Without a name the save stores nothing; save-as names it.
            vm.CmdSave.Execute(null);
            // The saved section stays empty after a save without a name.
            Assert.Null(Main.cfgGet("*OBJ_SAVED*"));
            vm.MembraneType = MembraneType.Layer;
            Ath_Net.LspDlg.NameAnswers.Enqueue("Schicht A");
            vm.CmdSaveAs.Execute(null);

            vm.MembraneType = MembraneType.Foil;
            // No name is queued, so the restore does nothing and Foil stays.
            vm.CmdRestore.Execute(null);
            Assert.Equal(MembraneType.Foil, vm.MembraneType);

            Ath_Net.LspDlg.NameAnswers.Enqueue("Schicht A");
            // With the name given, the Layer type saved under "Schicht A" comes back.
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
            // The line's entity data gets VAR 2 and CONS 1 under GEN, which picking it should
            // copy.
            DtaFilePointer.open(DtaType.ENTITY, DtaFilePointer.kReadWrite, new Ename(id)).set("GEN", Answer("VAR", "2", "CONS", 1));
            var vm = new SealObjectEditAcadVM(Read<AthSealDefinition>("SILIKON")) { AllowInteraction = true };

            Editor.Answers.Enqueue(PromptStatus.Cancel);
            vm.CmdSelectObject.Execute(null);
            // A cancelled pick keeps VAR at the "1" read from the cleared settings.
            Assert.Equal("1", vm.VariantType);

            Editor.Answers.Enqueue(id);
            vm.CmdSelectObject.Execute(null);
            Assert.Equal("2", vm.VariantType);
            Assert.True(vm.Cons);
            // The pick also writes VAR to the type's attributes, not only to the model.
            Assert.Equal("2", Attribute("SILIKON", "VAR"));
        }
    }
}
