/*
 * Checks what each library use command does after its dialog. Lisp programs registered in the
 * constructor only record their name and arguments, Ath_Net.LspFcn.UseCalls collects the direct
 * calls, and configuration entries hold the mode and definition written for later programs. Accept
 * runs a command's view model up to Apply, then its non-public ExecuteUseMode. The small
 * subclasses call the protected ExecuteUseMode directly for a chosen mode. Lisp calls receive the
 * definition as an ObjectId, whereas UseCalls and configuration entries get the Ename. The
 * recorded calls, the modes remembered in ObjUseACADVM.PreSelectedMode and the configuration
 * entries are shared, so they are cleared at both ends of each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ath_CSharp.VMs.Libraries;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;
using RalvoNor.Commands;
using RalvoNor.VMs;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    /// <summary>The use commands' work after their dialog, for each mode they act on.</summary>
    [Collection("Host")]
    public class LibsUseTests : IDisposable
    {
        /// <summary>
        /// The Lisp programs the use commands call. Each is replaced by a recorder for the test and
        /// removed again in Dispose.
        /// </summary>
        private static readonly string[] _LispNames = { "ath_st3d_bar_new", "ath_st3d_bar_detach", "ath_st3d_bar_attach", "ath_st3d_bar_upd", "ath_bgr_update", "ath_region_upd" };
        private readonly List<object[]> _LispCalls = new List<object[]>();
        private readonly Document _Doc;
        private readonly Ename _Definition;

        public LibsUseTests()
        {
            _Doc = Application.DocumentManager.Add("UseTest.dwg");
            // The drawing's one definition, BAR S1 in folder Stahl, used by every direct-call test
            // and by the bar dialog in Accept.
            _Definition = LibsTests.DrawingFolder("Stahl", "BAR", "S1")[0];
            foreach (string name in _LispNames)
            {
                Application.LispFunctions[name] = args =>
                {
                    // A call is recorded as the function name followed by the argument values,
                    // with a Lisp nil written as "nil" so lists compare with plain arrays.
                    // Returning true gives the caller a non-nil result.
                    _LispCalls.Add(new object[] { name }.Concat(args.AsArray().Select(v => v.TypeCode == (short)LispDataType.Nil ? "nil" : v.Value)).ToArray());
                    return true;
                };
            }
            Ath_Net.LspFcn.UseCalls.Clear();
            // The mode accepted in a dialog is remembered here across commands. It is cleared so
            // each test's dialogs start from their own default.
            ObjUseACADVM.PreSelectedMode.Clear();
        }

        public void Dispose()
        {
            foreach (string name in _LispNames)
            {
                Application.LispFunctions.Remove(name);
            }
            Application.DocumentManager.Close(_Doc);
            Main.cfgSet("*RESTORE*", null);
            Main.cfgSet("*PANEL_EDIT*", null);
            Main.cfgSet("*ELEM_USE*", null);
            Main.cfgSet("*WALL_USE*", null);
            Main.cfgSet("*BAR_PARM*", null);
            Ath_Net.LspFcn.UseCalls.Clear();
            ObjUseACADVM.PreSelectedMode.Clear();
        }

        /// <summary>The command's run after its view: the drawing's only definition of its type chosen, the mode offered first (or the given one) accepted, the command's work done.</summary>
        private static ObjUseACADVM Accept(ObjUseCmd cmd, UseModeType[] offered, UseModeType mode = UseModeType.Undefined)
        {
            // The offered modes are compared in order. Single fails unless the drawing holds
            // exactly one definition of the command's type, which is why the tests add one
            // definition per type. Apply must close the view with 1 before the mode runs.
            Ath_CSharp.Models.Libs.Libraries libraries = cmd.CreateLibraries();
            ObjUseACADVM vm = cmd.CreateVM(libraries, null);
            Assert.Equal(offered, vm.UseModes.ToArray());
            object closedWith = null;
            vm.CompleteAction = o => closedWith = o;
            libraries.CurrentLibrary.Load();
            vm.Select(libraries.CurrentLibrary, libraries.CurrentLibrary.CollectDefinitions().Single());
            if (mode != UseModeType.Undefined)
            {
                vm.SelectedUseModeType = mode;
            }
            vm.CmdApply.Execute(null);
            Assert.Equal(1, closedWith);
            // Runs with the view's imported definition and chosen view settings, which is the part
            // of the command after its view closes.
            typeof(ObjUseCmd).GetMethod("ExecuteUseMode", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(cmd, new object[] { vm.SelectedUseModeType, vm.ImportedDefinitionId, vm.SelectedViewDirection, vm.SelectedViewMode });
            return vm;
        }

        [Fact]
        public void BarAssemblyAndSectionUseOfferTheirModesAndApplyTheAcceptedDefinition()
        {
            // The bar dialog's first mode, Insert, calls the new-bar program with the definition's
            // ObjectId and nil.
            Accept(new BarUseCmd(), new[] { UseModeType.Insert, UseModeType.Detach, UseModeType.Attach, UseModeType.Update, UseModeType.EditParams });
            Assert.Equal(new object[] { "ath_st3d_bar_new", _Definition.ToObjectId(), "nil" }, Assert.Single(_LispCalls));

            Ename assembly = LibsTests.DrawingFolder("Baugruppen", "BGR", "B1")[0];
            // Solid is chosen explicitly. The section dialog keeps its first mode, New, and its
            // call is the second in UseCalls because the solid call is still there.
            Accept(new BgrUseCmd(), new[] { UseModeType.ObjBlock, UseModeType.ObjSolid, UseModeType.ObjProjection }, UseModeType.ObjSolid);
            Assert.Equal(new object[] { "BgrSolid", assembly, "~\\~_BGR_USE" }, Assert.Single(Ath_Net.LspFcn.UseCalls));

            Ename section = LibsTests.DrawingFolder("Baugruppen", "REGION", "R1")[0];
            ObjUseACADVM vm = Accept(new RegionUseCmd(), new[] { UseModeType.New, UseModeType.Update });
            Assert.Equal(new object[] { "RegionNew", section, RalvoNor.Model.Libs.LibObjectPreviewFactory.GetViewParmInt(vm.SelectedViewDirection), "~\\~_REGION_USE" }, Ath_Net.LspFcn.UseCalls[1]);
        }

        [Fact]
        public void PanelElementAndWallUseOfferTheirModesAndWriteTheAcceptedOne()
        {
            var modes = new[] { UseModeType.New, UseModeType.Detach, UseModeType.Attach, UseModeType.Update };
            string mode = null;
            Ename chosen = null;
            Ename panel = LibsTests.DrawingFolder("Fassade", "PANEL", "P1")[0];
            // Panel and wall store the chosen definition under *RESTORE* BGR as well as their
            // mode. The element command keeps its first mode and writes NEW.
            Accept(new PanelUseCmd(), modes.Concat(new[] { UseModeType.Insert }).ToArray(), UseModeType.Insert);
            Assert.True(Main.cfgGet(new[] { "*PANEL_EDIT*", "3D_MODE" }, ref mode) && Main.cfgGet(new[] { "*RESTORE*", "BGR" }, ref chosen));
            Assert.Equal("INSERT", mode);
            Assert.Equal(panel, chosen);

            LibsTests.DrawingFolder("Fassade", "ELEM", "E1");
            Accept(new ElemUseCmd(), modes);
            Assert.True(Main.cfgGet(new[] { "*ELEM_USE*", "3D_MODE" }, ref mode));
            Assert.Equal("NEW", mode);

            Ename wall = LibsTests.DrawingFolder("Baugruppen", "WALL", "W1")[0];
            Accept(new WallUseCmd(), modes, UseModeType.Attach);
            Assert.True(Main.cfgGet(new[] { "*WALL_USE*", "3D_MODE" }, ref mode) && Main.cfgGet(new[] { "*RESTORE*", "BGR" }, ref chosen));
            Assert.Equal("ATTACH", mode);
            Assert.Equal(wall, chosen);
        }

        [Fact]
        public void TheAcceptedModeStartsTheNextDialogOfItsKindOnly()
        {
            LibsTests.DrawingFolder("Fassade", "PANEL", "P1");
            LibsTests.DrawingFolder("Fassade", "ELEM", "E1");
            var panelUse = new PanelUseCmd();
            Accept(panelUse, new[] { UseModeType.New, UseModeType.Detach, UseModeType.Attach, UseModeType.Update, UseModeType.Insert }, UseModeType.Insert);

            // Only the panel's next dialog starts in Insert. The element dialog still starts with
            // New, so the remembered mode is kept per command kind.
            Assert.Equal(UseModeType.Insert, panelUse.CreateVM(panelUse.CreateLibraries(), null).SelectedUseModeType);
            var elemUse = new ElemUseCmd();
            Assert.Equal(UseModeType.New, elemUse.CreateVM(elemUse.CreateLibraries(), null).SelectedUseModeType);
        }

        /// <summary>
        /// Each subclass reaches the protected ExecuteUseMode directly, fixing the view settings a
        /// test does not vary.
        /// </summary>
        private class Bar : BarUseCmd
        {
            public void Use(UseModeType mode, Ename definition) => ExecuteUseMode(mode, definition, ViewDirection.SimpleTop, ViewType.Generic);
        }

        private class Panel : PanelUseCmd
        {
            public void Use(UseModeType mode, Ename definition) => ExecuteUseMode(mode, definition, ViewDirection.SimpleTop, ViewType.Generic);
        }

        private class Bgr : BgrUseCmd
        {
            public void Use(UseModeType mode, Ename definition, ViewDirection direction, ViewType view) => ExecuteUseMode(mode, definition, direction, view);
        }

        private class Region : RegionUseCmd
        {
            public void Use(UseModeType mode, Ename definition, ViewDirection direction) => ExecuteUseMode(mode, definition, direction, ViewType.Generic);
        }

        private class Elem : ElemUseCmd
        {
            public void Use(UseModeType mode, Ename definition) => ExecuteUseMode(mode, definition, ViewDirection.SimpleTop, ViewType.Generic);
        }

        private class Wall : WallUseCmd
        {
            public void Use(UseModeType mode, Ename definition) => ExecuteUseMode(mode, definition, ViewDirection.SimpleTop, ViewType.Generic);
        }

        [Fact]
        public void BarUseHandsTheDefinitionToTheBarProgramOfEachMode()
        {
            var cmd = new Bar();
            cmd.Use(UseModeType.Insert, _Definition);
            cmd.Use(UseModeType.Detatch, _Definition);
            cmd.Use(UseModeType.Attach, _Definition);
            cmd.Use(UseModeType.Update, _Definition);

            ObjectId id = _Definition.ToObjectId();
            // Each mode goes to its own bar program. The new-bar call gets the id and a nil second
            // argument, the update call only the id.
            Assert.Equal(new[] { "ath_st3d_bar_new", "ath_st3d_bar_detach", "ath_st3d_bar_attach", "ath_st3d_bar_upd" }, _LispCalls.Select(c => c[0]));
            Assert.Equal(new object[] { "ath_st3d_bar_new", id, "nil" }, _LispCalls[0]);
            Assert.Equal(new object[] { "ath_st3d_bar_upd", id }, _LispCalls[3]);
        }

        [Fact]
        public void BarEditParamsInsertsAParametricDefinitionOnlyWithTheLastParametersUsed()
        {
            var cmd = new Bar();
            // With no stored parameters, EditParams hands the definition to BarCsInsert with
            // NO_AXIS set.
            cmd.Use(UseModeType.EditParams, _Definition);
            object[] plain = Assert.Single(Ath_Net.LspFcn.UseCalls);
            Assert.Equal(new object[] { "BarCsInsert", _Definition }, plain.Take(2));
            bool noAxis = false;
            Assert.True(((DataItem)plain[2]).get("NO_AXIS", ref noAxis) && noAxis);

            // A definition with its own LENGTH but nothing stored in *BAR_PARM* gives no further
            // call. Once a LENGTH of 2500 is stored, the call takes that value, not the
            // definition's 1000.
            using (var fp = DtaFilePointer.open(DtaType.BarDef, DtaFilePointer.kReadWrite, _Definition))
            {
                fp.set(new[] { "PARM", "LENGTH" }, 1000.0);
            }
            cmd.Use(UseModeType.EditParams, _Definition);
            Assert.Single(Ath_Net.LspFcn.UseCalls);

            var last = new DataItem();
            last.set("LENGTH", 2500.0);
            Main.cfgSet(new[] { "*BAR_PARM*", "PARM" }, last);
            cmd.Use(UseModeType.EditParams, _Definition);
            Assert.Equal(2, Ath_Net.LspFcn.UseCalls.Count);
            double length = 0;
            Assert.True(((DataItem)Ath_Net.LspFcn.UseCalls[1][2]).get("LENGTH", ref length));
            Assert.Equal(2500.0, length);
        }

        [Fact]
        public void AFailingBarProgramLeavesNoResultAndNoError()
        {
            // With the program removed, Use neither throws nor records a call.
            Application.LispFunctions.Remove("ath_st3d_bar_new");
            new Bar().Use(UseModeType.Insert, _Definition);
            Assert.Empty(_LispCalls);
        }

        [Fact]
        public void PanelElementAndWallUseWriteTheModeAndTheDefinitionForTheirProgram()
        {
            // Each mode is written in upper case under the command's own entry. Only the panel's
            // definition is checked under *RESTORE* BGR here.
            new Panel().Use(UseModeType.Insert, _Definition);
            string mode = null;
            Ename chosen = null;
            Assert.True(Main.cfgGet(new[] { "*PANEL_EDIT*", "3D_MODE" }, ref mode));
            Assert.Equal("INSERT", mode);
            Assert.True(Main.cfgGet(new[] { "*RESTORE*", "BGR" }, ref chosen));
            Assert.Equal(_Definition, chosen);

            new Elem().Use(UseModeType.Detach, _Definition);
            Assert.True(Main.cfgGet(new[] { "*ELEM_USE*", "3D_MODE" }, ref mode));
            Assert.Equal("DETACH", mode);

            new Wall().Use(UseModeType.Update, _Definition);
            Assert.True(Main.cfgGet(new[] { "*WALL_USE*", "3D_MODE" }, ref mode));
            Assert.Equal("UPDATE", mode);
        }

        [Fact]
        public void PanelElementAndWallUseRejectAModeTheyDoNotKnow()
        {
            // Each command throws ArgumentException for a mode outside its set. That includes
            // Insert for the element command, though the panel command accepts it.
            Assert.Throws<ArgumentException>(() => new Panel().Use(UseModeType.EditParams, _Definition));
            Assert.Throws<ArgumentException>(() => new Elem().Use(UseModeType.Insert, _Definition));
            Assert.Throws<ArgumentException>(() => new Wall().Use(UseModeType.ObjBlock, _Definition));
        }

        [Fact]
        public void AssemblyUseUpdatesTheBlockOrMakesASolidOrAProjection()
        {
            var cmd = new Bgr();
            // ObjBlock goes to the Lisp update program, while solid and projection are direct
            // calls. The projection gets the view as a string and true as its fourth argument.
            cmd.Use(UseModeType.ObjBlock, _Definition, ViewDirection.SimpleTop, ViewType.Generic);
            cmd.Use(UseModeType.ObjSolid, _Definition, ViewDirection.SimpleTop, ViewType.Generic);
            cmd.Use(UseModeType.ObjProjection, _Definition, ViewDirection.PerspectiveSE, ViewType.Perspective);

            Assert.Equal(new object[] { "ath_bgr_update", _Definition.ToObjectId() }, Assert.Single(_LispCalls));
            Assert.Equal(new object[] { "BgrSolid", _Definition, "~\\~_BGR_USE" }, Ath_Net.LspFcn.UseCalls[0]);
            object[] projection = Ath_Net.LspFcn.UseCalls[1];
            Assert.Equal("BgrProjection", projection[0]);
            Assert.Equal(RalvoNor.Model.Libs.LibObjectPreviewFactory.GetViewParmString(ViewDirection.PerspectiveSE), projection[2]);
            Assert.Equal(true, projection[3]);
        }

        [Fact]
        public void SectionUseMakesANewRegionInTheViewOrUpdatesThePickedOne()
        {
            var cmd = new Region();
            // New makes a direct RegionNew call with the view as an integer parameter. Update
            // calls the Lisp region update with the ObjectId.
            cmd.Use(UseModeType.New, _Definition, ViewDirection.SimpleFront);
            cmd.Use(UseModeType.Update, _Definition, ViewDirection.SimpleFront);

            Assert.Equal(new object[] { "RegionNew", _Definition, RalvoNor.Model.Libs.LibObjectPreviewFactory.GetViewParmInt(ViewDirection.SimpleFront), "~\\~_REGION_USE" }, Assert.Single(Ath_Net.LspFcn.UseCalls));
            Assert.Equal(new object[] { "ath_region_upd", _Definition.ToObjectId() }, Assert.Single(_LispCalls));
        }
    }
}
