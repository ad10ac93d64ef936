/*
 * Tests the auxiliary construction view model's picking steps, driven by editor answers queued in
 * order: the baseline points and their side, a width distance and a slope angle. A final test
 * scales the picked outline to the drawing's unit and draws it with AuxiliaryConstructionBuilder
 * inside committed and aborted transactions.
 */
using System;
using System.Linq;
using Ath_CSharp.VMs.Ath_K3DForm;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;
using PLATIUM.ViewModels.Core;
using RalvoNor.Commands;
using RalvoNor.Model.Scene;
using RalvoNor.VMs;
using Xunit;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

namespace Tests
{
    /// <summary>The auxiliary constructions below their dialog: the picks of baseline, width and slope, and the drawn outline.</summary>
    [Collection("Host")]
    public class SceneCommandsTests : SceneTestBase
    {
        /// <summary>
        /// A non-zero window handle; without one, GetBaseline throws InvalidOperationException.
        /// </summary>
        private static AuxiliaryConstrACADVM ShownVM() => new AuxiliaryConstrACADVM { WindowHandle = new IntPtr(1) };

        private static double[] Xyz(Cpl_Net.Point3d p) => new[] { p.x, p.y, p.z };

        [Fact]
        public void BaselineStartsAtTheOriginAndItsSideIsAskedAgainWhenOnTheLine()
        {
            // Points (100,100), (110,100) and (110,110) follow one another, and None ends the
            // point input. The side pick (105,100) lies on the line, so the side is asked again,
            // and (100,95) answers Right.
            foreach (object answer in new object[] { new Point3d(100, 100, 0), new Point3d(110, 100, 0), new Point3d(110, 110, 0), PromptStatus.None, new Point3d(105, 100, 0), new Point3d(100, 95, 0) })
            {
                Editor.Answers.Enqueue(answer);
            }

            Tuple<VertexArray, Orientation> baseline = ShownVM().GetBaseline();

            Assert.Equal(Orientation.Right, baseline.Item2);
            Assert.Equal(2, baseline.Item1.len());
            // The baseline is shifted so it starts at the origin: (110,110) minus (100,100) gives
            // the last end (10,10,0).
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, Xyz(baseline.Item1.getVertex(0).p1));
            Assert.Equal(new[] { 10.0, 10.0, 0.0 }, Xyz(baseline.Item1.getVertex(1).p2));
            // Every queued answer was consumed, including the repeated side pick.
            Assert.Empty(Editor.Answers);
        }

        [Fact]
        public void BaselineIsNullForOnePointOrACancelledSideAndNeedsTheDialogsWindow()
        {
            // One point followed by None gives no baseline.
            Editor.Answers.Enqueue(new Point3d(0, 0, 0));
            Editor.Answers.Enqueue(PromptStatus.None);
            Assert.Null(ShownVM().GetBaseline());

            // Two points, None, then a cancelled side pick also give null.
            Editor.Answers.Enqueue(new Point3d(0, 0, 0));
            Editor.Answers.Enqueue(new Point3d(0, 10, 0));
            Editor.Answers.Enqueue(PromptStatus.None);
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.Null(ShownVM().GetBaseline());

            Assert.Throws<InvalidOperationException>(() => new AuxiliaryConstrACADVM().GetBaseline());
        }

        [Fact]
        public void DistanceIsMinusOneOnCancelWhileACancelledAngleThrows()
        {
            var vm = ShownVM();
            Editor.Answers.Enqueue(250.0);
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Editor.Answers.Enqueue(0.5);
            Editor.Answers.Enqueue(PromptStatus.Cancel);

            // An empty prompt still returns the picked distance, while a cancelled one gives -1.
            Assert.Equal(250.0, vm.GetDistance(""));
            Assert.Equal(-1.0, vm.GetDistance("Breite"));
            Assert.Equal(0.5, vm.GetAngle("Neigung").Value);
            // A cancelled angle throws instead of returning a marker value.
            Assert.ThrowsAny<Exception>(() => vm.GetAngle("Neigung"));
            Assert.Contains("\nPick two points:", Doc.Editor.Messages);
        }

        [Fact]
        public void ConstructionPickedInAMetreDrawingIsDrawnAtItsSizeKeepsItsSlopeOnEscAndAnAbortedTransactionTakesItBack()
        {
            // INSUNITS 6 is metres, matching the document unit kMeter set next.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", (short)6);
            DocumentSettingsVM.Instance.Unit = lUnit.kMeter;
            try
            {
                var vm = ShownVM();
                // Baseline from (0,0) to (1,0) with its side below, width 0.2 and slope 0.5. The
                // second slope pick is cancelled and keeps 0.5.
                foreach (object answer in new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), PromptStatus.None, new Point3d(0.5, -0.1, 0), 0.2, 0.5, PromptStatus.Cancel })
                {
                    Editor.Answers.Enqueue(answer);
                }
                vm.PickBaseline();
                vm.PickWidth();
                vm.PickSlope();
                vm.PickSlope();
                // After OK, as the command does: the outline in mm, scaled to the drawing's unit, drawn in a transaction.
                VertexArray outline = vm.CurrentPartVM.GetGeometry();
                double scale = 1.0;
                // Converts the millimetre outline to metres, so it is drawn at the picked size.
                Main.acad_unit_cv(ref scale, lUnit.kMillimeter, DocumentSettingsVM.Instance.Unit);
                outline.transformBy(new Cpl_Net.Matrix3d().setToScaling(scale));

                Ename[] kept;
                using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                {
                    kept = AuxiliaryConstructionBuilder.run(outline);
                    tr.Commit();
                }
                Ename[] dropped;
                using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                {
                    dropped = AuxiliaryConstructionBuilder.run(outline);
                    // Aborting takes back the lines of the second run, so their ids are no longer
                    // valid.
                    tr.Abort();
                }

                Assert.Equal(4, kept.Length);
                Line[] lines = RalvoNor.Extensions.EnameExtensions.ToObjectIds(kept).Select(Open<Line>).ToArray();
                Assert.True(lines[0].EndPoint.IsEqualTo(new Point3d(1, 0, 0)));
                // The second line ends 0.2 to the side and rises by 0.2 × tan 0.5, about 0.109.
                Assert.True(lines[1].EndPoint.IsEqualTo(new Point3d(1, -0.2, 0.2 * Math.Tan(0.5))), lines[1].EndPoint.ToString());
                Assert.Equal(new Point3d(0, 0, 0), lines[3].EndPoint);
                Assert.All(RalvoNor.Extensions.EnameExtensions.ToObjectIds(dropped), id => Assert.False(id.IsValid));
                // Only the four committed lines remain in the current space.
                Assert.Equal(4, Open<BlockTableRecord>(Doc.Database.CurrentSpaceId).Cast<ObjectId>().Count());
            }
            finally
            {
                // Restores millimetres for later tests, even after a failure.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", (short)4);
                DocumentSettingsVM.Instance.Unit = lUnit.kMillimeter;
            }
        }
    }
}
