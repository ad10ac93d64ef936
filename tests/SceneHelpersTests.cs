/*
 * Tests for block creation, drawing generation and clickable transients, all run against the test
 * base's fresh document. Block tests add a source block holding a 1000-unit line, call
 * BlockHelper.CreateScaledBlock, and read back the single reference in the new block. Drawing
 * tests feed a closed cube mesh and an open pentagon mesh to EntityGenerator, which writes a file
 * in a per-test temporary folder; ReadBack then loads that file into a separate database. The
 * transient test wires two SelectableTransient objects into a TransientSelectableCollection and
 * drives them with simulated left clicks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using PLATIUM.GeometryModel.Geometry;
using PLATIUM.NetMath;
using RalvoNor.Commands;
using RalvoNor.Helpers;
using Xunit;
using Face = PLATIUM.GeometryModel.Geometry.Face;

namespace Tests
{
    /// <summary>Blocks, generated drawings and selectable transients on the stand-in database.</summary>
    [Collection("Host")]
    public class SceneHelpersTests : SceneTestBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder name and
        /// generated files from different tests never collide.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "scenegen_" + Guid.NewGuid().ToString("N"));

        public SceneHelpersTests()
        {
            Directory.CreateDirectory(_Dir);
        }

        public override void Dispose()
        {
            // The folder is deleted recursively, generated drawings included, before the base
            // class closes the test document.
            Directory.Delete(_Dir, true);
            base.Dispose();
        }

        /// <summary>
        /// Commits a new named block whose only entity is a line from the origin to (1000,0,0); the
        /// scaling test checks its extents against this length.
        /// </summary>
        private ObjectId AddBlock(string name)
        {
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(Doc.Database.BlockTableId, OpenMode.ForWrite);
                var block = new BlockTableRecord { Name = name };
                ObjectId id = table.Add(block);
                tr.AddNewlyCreatedDBObject(block, true);
                var line = new Line(Point3d.Origin, new Point3d(1000, 0, 0));
                block.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Single() throws if the block holds no entity or more than one, so each call also checks
        /// that the block holds exactly one entity, which must be a BlockReference.
        /// </summary>
        private BlockReference OnlyReferenceIn(string blockName)
        {
            var table = Open<BlockTable>(Doc.Database.BlockTableId);
            var block = Open<BlockTableRecord>(table[blockName]);
            return Open<BlockReference>(block.Cast<ObjectId>().Single());
        }

        [Fact]
        public void ScaledBlockHoldsOneReferenceToTheSourceScaledByTheUnitFactor()
        {
            ObjectId src = AddBlock("SRC");

            // Millimetres to metres gives a factor of 0.001, which the X and Z scale assertions
            // expect.
            string name = BlockHelper.CreateScaledBlock("SRC", Cpl_Net.lUnit.kMillimeter, Cpl_Net.lUnit.kMeter);

            // The generated block is anonymous, so its name begins with "*U" and is not the source
            // name.
            Assert.StartsWith("*U", name);
            BlockReference reference = OnlyReferenceIn(name);
            Assert.Equal(src, reference.BlockTableRecord);
            Assert.Equal(Point3d.Origin, reference.Position);
            Assert.Equal(0.001, reference.ScaleFactors.X, 12);
            Assert.Equal(0.001, reference.ScaleFactors.Z, 12);
            // The 1000-unit source line scaled by 0.001 ends at X = 1.0.
            Assert.Equal(1.0, reference.GeometricExtents.MaxPoint.X, 9);
        }

        [Fact]
        public void MirroredBlocksGetNewAnonymousNamesAndAMissingSourceThrows()
        {
            AddBlock("SRC");

            // Scale factors of -1 mirror the geometry; each call must still produce a distinct
            // anonymous block.
            string first = BlockHelper.CreateScaledBlock("SRC", -1, 1, -1);
            string second = BlockHelper.CreateScaledBlock("SRC", 1, -1, 1);

            Assert.NotEqual(first, second);
            Scale3d scale = OnlyReferenceIn(first).ScaleFactors;
            Assert.Equal(new[] { -1.0, 1.0, -1.0 }, new[] { scale.X, scale.Y, scale.Z });
            // A source block name that does not exist makes the call throw rather than return a
            // name.
            Assert.ThrowsAny<Exception>(() => BlockHelper.CreateScaledBlock("NONE", 2, 2, 2));
        }

        private static Mesh Cube()
        {
            var mesh = new Mesh();
            for (int i = 0; i < 8; i++)
            {
                // Bits 0, 1 and 2 of the index give x, y and z, so i = 5 (binary 101) becomes
                // (1,0,1) and the eight vertices are the corners of a unit cube.
                mesh.Vertices.Add(new Point3D(i & 1, (i >> 1) & 1, (i >> 2) & 1));
            }
            var red = System.Drawing.Color.FromArgb(128, 255, 0, 0);
            // The six quads cover every cube face, each edge shared by two faces, so the mesh is
            // closed; the colour is half-transparent red.
            foreach (int[] quad in new[] { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } })
            {
                mesh.Faces.Add(new Face(quad, red));
            }
            return mesh;
        }

        private static Mesh Pentagon()
        {
            var mesh = new Mesh();
            for (int i = 0; i < 5; i++)
            {
                // Five points on the unit circle at z = 5 with a single face form an open surface,
                // unlike the cube.
                mesh.Vertices.Add(new Point3D(Math.Cos(i * 2 * Math.PI / 5), Math.Sin(i * 2 * Math.PI / 5), 5));
            }
            mesh.Faces.Add(new Face(new[] { 0, 1, 2, 3, 4 }, System.Drawing.Color.Blue));
            return mesh;
        }

        private static SurfaceData Surfaces()
        {
            var data = new SurfaceData();
            // The cube comes first and the pentagon second; the generation tests index their
            // results in this order.
            data.Meshes.Add(Cube());
            data.Meshes.Add(Pentagon());
            return data;
        }

        private static List<Entity> ReadBack(string file, string blockName)
        {
            // The database is built without a default drawing and without a document, so it holds
            // only what ReadDwgFile loads.
            var db = new Database(false, true);
            db.ReadDwgFile(file, FileOpenMode.OpenForReadAndAllShare, true, string.Empty);
            var table = Open<BlockTable>(db.BlockTableId);
            // Entities come back in block order, and Open works here because it uses the
            // transaction manager of each id's own database.
            return Open<BlockTableRecord>(table[blockName]).Cast<ObjectId>().Select(Open<Entity>).ToList();
        }

        [Fact]
        public void ClosedMeshBecomesASolidAndAnOpenOneStaysAMeshInTheSavedDrawing()
        {
            string file = Path.Combine(_Dir, "o.dwg");
            var generator = new EntityGenerator();

            // The template path points at a file that does not exist; generation must still write
            // the drawing.
            generator.GenerateEntities(Surfaces(), file, Path.Combine(_Dir, "missing.dwt"), true, CancellationToken.None);

            Assert.Equal(2, generator.CurrentMeshCount);
            List<Entity> saved = ReadBack(file, BlockTableRecord.ModelSpace);
            // Only the closed cube becomes a 3D solid; the open pentagon stays a mesh.
            Assert.Equal(new[] { "3DSOLID", "MESH" }, saved.Select(e => e.DxfName));
            Assert.Equal(6, ((Solid3d)saved[0]).MeshFaces.Count);
            // The solid built from the unit cube reaches Z = 1.0 at its top.
            Assert.Equal(1.0, saved[0].GeometricExtents.MaxPoint.Z, 9);
        }

        [Fact]
        public void WithoutSolidsEachMeshBecomesABlockOfFacesInsertedOnce()
        {
            string file = Path.Combine(_Dir, "faces.dwg");

            // With a null template and solids turned off, each mesh goes into a block of its own
            // and model space holds one insert per mesh.
            new EntityGenerator().GenerateEntities(Surfaces(), file, null, false, CancellationToken.None);

            List<Entity> model = ReadBack(file, BlockTableRecord.ModelSpace);
            Assert.Equal(new[] { "INSERT", "INSERT" }, model.Select(e => e.DxfName));
            string[] blocks = model.Cast<BlockReference>().Select(r => r.Name).ToArray();
            // The cube's block holds one 3DFACE per quad (six), while the pentagon's block keeps a
            // single MESH.
            Assert.Equal(Enumerable.Repeat("3DFACE", 6), ReadBack(file, blocks[0]).Select(e => e.DxfName));
            Assert.Equal(new[] { "MESH" }, ReadBack(file, blocks[1]).Select(e => e.DxfName));
        }

        [Fact]
        public void CancelledOrOpenTargetWritesNoDrawing()
        {
            string file = Path.Combine(_Dir, "cancelled.dwg");
            var generator = new EntityGenerator();
            var cancelled = new CancellationTokenSource();
            // The token is cancelled before the call, so generation must stop before writing
            // anything or counting meshes.
            cancelled.Cancel();

            generator.GenerateEntities(Surfaces(), file, null, true, cancelled.Token);

            Assert.False(File.Exists(file));
            Assert.Equal(0, generator.CurrentMeshCount);
            // Passing the open document's own file name as the target is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => generator.GenerateEntities(Surfaces(), Doc.Name, null, true, CancellationToken.None));
        }

        private const int WM_LBUTTONDOWN = 0x0201;

        [Fact]
        public void ClickingTransientsTogglesTheirFieldsInTheSelectionAndDisposeClearsThem()
        {
            var entity = new Line(Point3d.Origin, new Point3d(1, 0, 0));
            var a = new SelectableTransient(false, true, new Entity[] { new Circle(Point3d.Origin, Vector3d.ZAxis, 1) });
            // b is created with its first flag set and a linked line entity, and the initial
            // selection assertion shows it starts out selected while a does not.
            var b = new SelectableTransient(true, true, new Entity[] { new Circle(new Point3d(5, 0, 0), Vector3d.ZAxis, 1) }, entity);
            var collection = new TransientSelectableCollection<string>();
            collection.Add(a, "A");
            collection.Add(b, "B");
            Assert.Equal(new[] { "B" }, collection.CurrentSelection);

            // One click on each toggles both, so a becomes selected and b deselected.
            Assert.True(TransientManager.SendDeviceInput(a, WM_LBUTTONDOWN));
            Assert.True(TransientManager.SendDeviceInput(b, WM_LBUTTONDOWN));

            Assert.Equal(new[] { "A" }, collection.CurrentSelection);
            // The selected transient is drawn in red (red 255, blue 0) in highlight mode.
            Assert.Equal(255, TransientManager.TraitsOf(a).TrueColor.Red);
            Assert.Equal(0, TransientManager.TraitsOf(a).TrueColor.Blue);
            Assert.Equal(TransientDrawingMode.Highlight, TransientManager.ModeOf(a));
            Assert.DoesNotContain(entity, TransientManager.Transients);
            // While the collection is alive, the line linked to b is not a transient itself, and
            // highlighting it has no effect.
            entity.Highlight();
            Assert.False(entity.IsHighlighted);

            // Dispose removes both transients from the manager and, as the last assertion shows,
            // lets the linked entity highlight again.
            collection.Dispose();

            Assert.Null(TransientManager.ModeOf(a));
            Assert.Null(TransientManager.ModeOf(b));
            entity.Highlight();
            Assert.True(entity.IsHighlighted);
        }
    }
}
