/*
 * Drives the standard block library's drawing-side work through its view model. Prompt answers are
 * queued on the test host's Editor in the order the view model asks for them. Each test gets a
 * fresh drawing whose block library layers are set up first. Afterwards the answer queue and the
 * library's configuration entry are reset, so no test sees another's answers. Helpers add lines to
 * model space and read objects back in short read-only transactions. Another helper queues the two
 * answers a new block needs: the picked curves, then the base point.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using PLATIUM.Model.Libraries.BlockLibrary;
using RalvoNor.Commands;
using RalvoNor.VMs;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    /// <summary>The standard block library's work in the drawing below its dialog: new blocks from curves, inserting a block.</summary>
    [Collection("Host")]
    public class LibsBlockTests : IDisposable
    {
        private readonly Document _Doc;

        /// <summary>
        /// Layers are set up before any line is added on the default layer "1". The block library
        /// accepts curves only on its own layers, as the test with a line on layer "0" shows.
        /// </summary>
        public LibsBlockTests()
        {
            _Doc = Application.DocumentManager.Add("BlockTest.dwg");
            Editor.Answers.Clear();
            new NormBlkLibCmd().InitializeLayers();
        }

        /// <summary>
        /// Answers a failing test left unconsumed are cleared before the drawing closes, and the
        /// library's configuration entry is reset afterwards.
        /// </summary>
        public void Dispose()
        {
            Editor.Answers.Clear();
            Application.DocumentManager.Close(_Doc);
            Cpl_Net.Main.cfgSet("*NORM_BLK*", null);
        }

        /// <summary>
        /// Adds the line in its own committed transaction and returns its id. The default layer "1"
        /// is one of the layers InitializeLayers creates.
        /// </summary>
        private ObjectId AddLine(Point3d from, Point3d to, string layer = "1")
        {
            Database db = _Doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var line = new Line(from, to) { Layer = layer };
                ObjectId id = model.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Opens the object read-only in a short transaction and returns it after the commit, so
        /// assertions read its state at that moment.
        /// </summary>
        private T Open<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = _Doc.Database.TransactionManager.StartTransaction())
            {
                var obj = (T)tr.GetObject(id, OpenMode.ForRead);
                tr.Commit();
                return obj;
            }
        }

        /// <summary>
        /// Model space's entity ids, which tests check to see whether curves left it or references
        /// were added.
        /// </summary>
        private ObjectId[] ModelSpace()
        {
            var blocks = Open<BlockTable>(_Doc.Database.BlockTableId);
            return Open<BlockTableRecord>(blocks[BlockTableRecord.ModelSpace]).Cast<ObjectId>().ToArray();
        }

        /// <summary>
        /// Queues the selection set first and the base point second, the order in which NewBlock
        /// prompts, and returns NewBlock's result.
        /// </summary>
        private Block NewBlock(NormBlkLibAcadVM vm, ObjectId curve, Point3d basePoint)
        {
            Editor.Answers.Enqueue(new[] { curve });
            Editor.Answers.Enqueue(basePoint);
            return vm.NewBlock();
        }

        [Fact]
        public void NewBlockTakesThePickedCurvesOutOfModelSpaceAroundTheBasePoint()
        {
            ObjectId line = AddLine(new Point3d(7, 3, 0), new Point3d(9, 3, 0));
            var library = new BlockLibrary();
            var vm = new NormBlkLibAcadVM(library);

            // The base point becomes the block's origin. A line starting at (7,3,0) with base
            // (5,2,0) therefore starts at (7-5, 3-2, 0) = (2,1,0) inside the block.
            Block block = NewBlock(vm, line, new Point3d(5, 2, 0));

            // Anonymous block names start with *U. The picked line itself, under the same id, is
            // moved into the new record and out of model space.
            Assert.StartsWith("*U", block.InternalName);
            var blocks = Open<BlockTable>(_Doc.Database.BlockTableId);
            var record = Open<BlockTableRecord>(blocks[block.InternalName]);
            Assert.Equal(new[] { line }, record.Cast<ObjectId>());
            Assert.DoesNotContain(line, ModelSpace());
            Assert.Equal(new Point3d(2, 1, 0), Open<Line>(line).StartPoint);
            Assert.Same(block, vm.SelectedBlock);
            // A fresh library reading the stored configuration lists the new block, so NewBlock
            // also records it there.
            var again = new BlockLibrary();
            again.ReadBlocksCfg();
            Assert.Equal(new[] { block.InternalName }, again.Blocks.Select(b => b.InternalName));
        }

        [Fact]
        public void TheLibraryOfAnotherDrawingDoesNotListThisDrawingsBlocks()
        {
            NewBlock(new NormBlkLibAcadVM(new BlockLibrary()), AddLine(new Point3d(1, 1, 0), new Point3d(2, 1, 0)), new Point3d(1, 1, 0));
            Document other = Application.DocumentManager.Add("OtherBlocks.dwg");
            try
            {
                // The stored block list belongs to the drawing it was made in. A library read
                // while another drawing is current finds zero blocks.
                Assert.Equal(0, new BlockLibrary().ReadBlocksCfg());
            }
            finally
            {
                Application.DocumentManager.Close(other);
            }
        }

        [Fact]
        public void LayerInitialisationGivesTheDrawingTheBlockLibraryLayersOnce()
        {
            // Runs a second time on top of the constructor's call. Five layers means the four
            // library layers plus layer "0", which every drawing has, with nothing duplicated.
            new NormBlkLibCmd().InitializeLayers();

            var layers = Open<LayerTable>(_Doc.Database.LayerTableId);
            Assert.All(new[] { "1", "2", "3", "4" }, name => Assert.True(layers.Has(name)));
            Assert.Equal(5, layers.Cast<ObjectId>().Count());
        }

        [Fact]
        public void NoBlockWithoutCurvesOnTheBlockLayersOrWithoutBasePoint()
        {
            // This first line lies on layer "0", outside the block layers, so picking only it
            // yields no block.
            ObjectId other = AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "0");
            ObjectId line = AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0));
            var vm = new NormBlkLibAcadVM(new BlockLibrary());

            Editor.Answers.Enqueue(new[] { other });
            Assert.Null(vm.NewBlock());

            // A cancelled selection prompt gives null. On the next try a valid pick with a
            // cancelled base point prompt also gives null, and the picked line stays in model
            // space.
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.Null(vm.NewBlock());
            Editor.Answers.Enqueue(new[] { line });
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.Null(vm.NewBlock());
            Assert.Contains(line, ModelSpace());
        }

        [Fact]
        public void InsertPlacesAReferenceWhereTheUserDragsItAndACancelLeavesNone()
        {
            var vm = new NormBlkLibAcadVM(new BlockLibrary());
            Block block = NewBlock(vm, AddLine(new Point3d(1, 1, 0), new Point3d(2, 1, 0)), new Point3d(1, 1, 0));

            // The insertion point (10,20,0) and a rotation of π/2 are answered in that order. The
            // rotation is compared to nine decimal places because it is a double.
            Editor.Answers.Enqueue(new Point3d(10, 20, 0));
            Editor.Answers.Enqueue(Math.PI / 2);
            vm.Insert();

            var reference = Assert.Single(ModelSpace().Select(id => Open<DBObject>(id)).OfType<BlockReference>());
            Assert.Equal(new Point3d(10, 20, 0), reference.Position);
            Assert.Equal(Math.PI / 2, reference.Rotation, 9);
            Assert.Equal(block.InternalName, Open<BlockTableRecord>(reference.BlockTableRecord).Name);

            // A cancelled insertion prompt adds no reference, so model space still holds exactly
            // the one from the first insert.
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            vm.Insert();
            Assert.Single(ModelSpace().Select(id => Open<DBObject>(id)).OfType<BlockReference>());
        }
    }
}
