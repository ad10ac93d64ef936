using System;
using System.Linq;
using Ath_CSharp.VMs.Ath_K3DForm;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;
using RalvoNor.Commands;
using RalvoNor.Model.Scene;
using RalvoNor.VMs;
using Xunit;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

namespace Tests
{
    /// <summary>The auxiliary constructions, the project audit and the leader below their dialogs.</summary>
    [Collection("Host")]
    public class SceneCommandsTests : SceneTestBase
    {
        private static AuxiliaryConstrACADVM ShownVM() => new AuxiliaryConstrACADVM { WindowHandle = new IntPtr(1) };

        private static double[] Xyz(Cpl_Net.Point3d p) => new[] { p.x, p.y, p.z };

        [Fact]
        public void BaselineStartsAtTheOriginAndItsSideIsAskedAgainWhenOnTheLine()
        {
            foreach (object answer in new object[] { new Point3d(100, 100, 0), new Point3d(110, 100, 0), new Point3d(110, 110, 0), PromptStatus.None, new Point3d(105, 100, 0), new Point3d(100, 95, 0) })
            {
                Editor.Answers.Enqueue(answer);
            }

            Tuple<VertexArray, Orientation> baseline = ShownVM().GetBaseline();

            Assert.Equal(Orientation.Right, baseline.Item2);
            Assert.Equal(2, baseline.Item1.len());
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, Xyz(baseline.Item1.getVertex(0).p1));
            Assert.Equal(new[] { 10.0, 10.0, 0.0 }, Xyz(baseline.Item1.getVertex(1).p2));
            Assert.Empty(Editor.Answers);
        }

        [Fact]
        public void BaselineIsNullForOnePointOrACancelledSideAndNeedsTheDialogsWindow()
        {
            Editor.Answers.Enqueue(new Point3d(0, 0, 0));
            Editor.Answers.Enqueue(PromptStatus.None);
            Assert.Null(ShownVM().GetBaseline());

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

            Assert.Equal(250.0, vm.GetDistance(""));
            Assert.Equal(-1.0, vm.GetDistance("Breite"));
            Assert.Equal(0.5, vm.GetAngle("Neigung").Value);
            Assert.ThrowsAny<Exception>(() => vm.GetAngle("Neigung"));
            Assert.Contains("\nPick two points:", Doc.Editor.Messages);
        }

        [Fact]
        public void PickedConstructionIsDrawnAsLinesThatAnAbortedTransactionTakesBack()
        {
            var vm = ShownVM();
            foreach (object answer in new object[] { new Point3d(0, 0, 0), new Point3d(1000, 0, 0), PromptStatus.None, new Point3d(500, -100, 0), 200.0 })
            {
                Editor.Answers.Enqueue(answer);
            }
            vm.PickBaseline();
            vm.PickWidth();
            VertexArray outline = vm.CurrentPartVM.GetGeometry();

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
                tr.Abort();
            }

            Assert.Equal(4, kept.Length);
            Line[] lines = RalvoNor.Extensions.EnameExtensions.ToObjectIds(kept).Select(Open<Line>).ToArray();
            Assert.Equal(new Point3d(1000, 0, 0), lines[0].EndPoint);
            Assert.Equal(new Point3d(1000, -200, 0), lines[1].EndPoint);
            Assert.Equal(new Point3d(0, 0, 0), lines[3].EndPoint);
            Assert.All(RalvoNor.Extensions.EnameExtensions.ToObjectIds(dropped), id => Assert.False(id.IsValid));
            Assert.Equal(4, Open<BlockTableRecord>(Doc.Database.CurrentSpaceId).Cast<ObjectId>().Count());
        }
    }
}
