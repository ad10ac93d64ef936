/*
 * Shared base and tests for the scene layer that sits between the program and the drawing editor.
 * SceneTestBase opens a new document for each test, clears the queue of prompt answers before and
 * after, and offers helpers to commit entities, to attach TYPE and NAME data records to platform
 * objects, and to open objects for reading. ScenePickingTests queue answers into Editor.Answers
 * and then call ACADScene's SelectEntity, SelectEntities, SelectPoint, SelectDirection and
 * SelectDistance, checking the returned items and error codes; each prompt consumes answers in
 * queue order. They also check the Ename and ObjectId conversions. SceneViewTests check the view
 * after NavigateTo and that ExecuteAsync still runs an action after an earlier one threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Interfaces;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Cpl_Net;
using NetCommands;
using Xunit;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;

namespace Tests
{
    /// <summary>A drawing of its own for each test, with the prompt answers cleared before and after.</summary>
    public abstract class SceneTestBase : IDisposable
    {
        /// <summary>
        /// Each test works only on this document, which the base adds in the constructor and closes
        /// in Dispose.
        /// </summary>
        protected readonly Document Doc;

        protected SceneTestBase()
        {
            // Clearing before the document is added keeps answers left over by an earlier test
            // from being used by this test's prompts.
            Editor.Answers.Clear();
            // A GUID in the name keeps the drawing names of different tests distinct.
            Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("scene" + Guid.NewGuid().ToString("N") + ".dwg");
        }

        public virtual void Dispose()
        {
            Editor.Answers.Clear();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Close(Doc);
        }

        /// <summary>Appends the entity to model space (committed) and gives its id.</summary>
        protected ObjectId Add(Entity entity)
        {
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                // The entity goes into the current space, which is model space unless a test
                // switches it.
                var space = (BlockTableRecord)tr.GetObject(Doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                ObjectId id = space.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>A platform object (by DXF name) with TYPE and, if given, NAME in its data record.</summary>
        protected ObjectId AddPart(string dxfName, string type, bool named)
        {
            // The entity is created from its DXF name only, so the selection filters must judge it
            // by that name and its data record.
            ObjectId id = Add(new Entity(dxfName));
            // The record is opened read-write through the entity's Ename; the TYPE value and the
            // presence of NAME are what the panel and default filters test.
            var record = DtaFilePointer.open(DtaType.Entity, DtaFilePointer.kReadWrite, new Ename(id));
            record.set(new DataKey("TYPE"), type);
            if (named)
            {
                // NAME holds the entity's own Ename; the filter tests only need it to be present
                // or absent.
                record.set(new DataKey("NAME"), new Ename(id));
            }
            // Closed by reference after the writes, so the record is written back before the id is
            // returned.
            DtaFilePointer.close(ref record);
            return id;
        }

        /// <summary>
        /// Opens the object read-only in a short transaction on the id's own database, so it also
        /// works for databases read from files; a wrong T makes the cast throw.
        /// </summary>
        protected static T Open<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                var obj = (T)tr.GetObject(id, OpenMode.ForRead);
                tr.Commit();
                return obj;
            }
        }
    }

    /// <summary>Picking through the scene: entities, selections with filters, points, directions; the id conversions.</summary>
    [Collection("Host")]
    public class ScenePickingTests : SceneTestBase
    {
        [Fact]
        public void SelectEntityRunsHelpOnItsKeywordThenGivesThePickedEntity()
        {
            ObjectId line = Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)));
            int help = 0;
            // The first answer "?" is the help keyword, which runs the callback once; the second
            // answer is the actual pick.
            Editor.Answers.Enqueue("?");
            Editor.Answers.Enqueue(line);

            Ename picked = new ACADScene(Doc).SelectEntity("Pick", () => help++, out Scene3DErrorCode e);

            Assert.Equal(1, help);
            Assert.Equal(Scene3DErrorCode.eSuccess, e);
            Assert.Equal(line, ACADScene.ToObjectId(picked));
        }

        [Fact]
        public void SelectEntityCancelledGivesUserInterruptAndNoEntity()
        {
            // A cancelled prompt must give a null entity with UserInterrupt instead of throwing.
            Editor.Answers.Enqueue(PromptStatus.Cancel);

            Ename picked = new ACADScene(Doc).SelectEntity("Pick", null, out Scene3DErrorCode e);

            Assert.Null(picked);
            Assert.Equal(Scene3DErrorCode.UserInterrupt, e);
        }

        [Fact]
        public void DefaultFilterKeepsNamedPanelsAndRejectsUnnamedBarsLeadersAndPlainLines()
        {
            ObjectId panel = AddPart("CPL_PLATE", "PANEL", true);
            ObjectId bar = AddPart("ATH_BAR", "BAR", false);
            ObjectId leader = AddPart("CPL_LEADER", "LEADER", true);
            ObjectId line = Add(new Line(Point3d.Origin, new Point3d(1, 1, 0)));
            // Of these four, only the panel has both a panel TYPE and a NAME; the bar lacks NAME,
            // the leader has the wrong TYPE and the line has no record.
            Editor.Answers.Enqueue(new[] { panel, bar, leader, line });

            ICollection<Ename> picked = new ACADScene(Doc).SelectEntities("Select", null, out Scene3DErrorCode e, SelectionFilterType.Default);

            Assert.Equal(Scene3DErrorCode.eNoError, e);
            Assert.Equal(new[] { panel }, picked.Select(ACADScene.ToObjectId));
        }

        [Fact]
        public void PanelSelectionKeepsOnlyNamedPanels()
        {
            // TYPE "PANEL_WALL" on an ATH_POLY still counts as a panel, while the unnamed plate
            // and the named bar are dropped.
            ObjectId named = AddPart("ATH_POLY", "PANEL_WALL", true);
            ObjectId unnamed = AddPart("CPL_PLATE", "PANEL", false);
            ObjectId bar = AddPart("ATH_BAR", "BAR", true);
            Editor.Answers.Enqueue(new[] { named, unnamed, bar });

            ICollection<Ename> picked = new ACADScene(Doc).SelectEntities("Panels", null, out Scene3DErrorCode e, SelectionFilterType.Panels);

            Assert.Equal(Scene3DErrorCode.OK, e);
            Assert.Equal(new[] { named }, picked.Select(ACADScene.ToObjectId));
        }

        [Fact]
        public void FilterNamesOfOtherCallersSelectWithTheFilterOfTheirKind()
        {
            ObjectId onLayer1 = Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)) { Layer = "1" });
            ObjectId onLayer0 = Add(new Line(Point3d.Origin, new Point3d(0, 1, 0)));
            ObjectId circle = Add(new Circle(Point3d.Origin, Vector3d.ZAxis, 2));
            ObjectId bar = AddPart("ATH_BAR", "BAR", true);
            var scene = new ACADScene(Doc);
            // The answers are queued again on each call because every selection consumes the four
            // queued ids.
            Func<SelectionFilterType, ObjectId[]> pick = type =>
            {
                Editor.Answers.Enqueue(new[] { onLayer1, onLayer0, circle, bar });
                return scene.SelectEntities("Select", null, out Scene3DErrorCode e, type).Select(ACADScene.ToObjectId).ToArray();
            };

            // Curves keeps only the line on layer "1"; the line on layer "0", the circle and the
            // bar are rejected.
            Assert.Equal(new[] { onLayer1 }, pick(SelectionFilterType.Curves));
            // Contour, CONTOUR and DEFAULT_CLOSED_DRAWABLES all keep only the closed circle from
            // the same four ids.
            Assert.Equal(new[] { circle }, pick(SelectionFilterType.Contour));
            Assert.Equal(new[] { circle }, pick(SelectionFilterType.CONTOUR));
            Assert.Equal(new[] { circle }, pick(SelectionFilterType.DEFAULT_CLOSED_DRAWABLES));
        }

        [Fact]
        public void ExcludedEntitiesCannotBePickedAndGetTheirLayerBack()
        {
            ObjectId kept = AddPart("CPL_PLATE", "PANEL", true);
            ObjectId excluded = AddPart("CPL_PLATE", "PANEL", true);
            Editor.Answers.Enqueue(new[] { kept, excluded });

            // The excluded entity is passed as an Ename, so the selection cannot return it even
            // though it passes the default filter.
            ICollection<Ename> picked = new ACADScene(Doc).SelectEntities("Select", null, out Scene3DErrorCode e, SelectionFilterType.Default, new[] { ACADScene.ToEname(excluded) });

            Assert.Equal(Scene3DErrorCode.NoError, e);
            Assert.Equal(new[] { kept }, picked.Select(ACADScene.ToObjectId));
            // After the call, the excluded entity is back on layer "0" and no PB_LOCKED_LAYER
            // layer is left in the drawing.
            Assert.Equal("0", Open<Entity>(excluded).Layer);
            Assert.False(((LayerTable)Open<DBObject>(Doc.Database.LayerTableId)).Has("PB_LOCKED_LAYER"));
        }

        [Fact]
        public void SelectionTheFilterRejectsWhollyIsAPromptErrorWithAnEmptyResult()
        {
            ObjectId line = Add(new Line(Point3d.Origin, new Point3d(1, 1, 0)));
            Editor.Answers.Enqueue(new[] { line });

            // The Barcad filter rejects the only picked line, so the call reports PromptError yet
            // still returns an empty collection, not null.
            ICollection<Ename> picked = new ACADScene(Doc).SelectEntities("Select", null, out Scene3DErrorCode e, SelectionFilterType.Barcad);

            Assert.Equal(Scene3DErrorCode.PromptError, e);
            Assert.NotNull(picked);
            Assert.Empty(picked);
        }

        [Fact]
        public void CancelledSelectionRestoresThePreselectionAndHelpWithoutPromptIsAParameterError()
        {
            ObjectId line = Add(new Line(Point3d.Origin, new Point3d(1, 1, 0)));
            // The preselected line must be restored as the implied selection after the prompt is
            // cancelled.
            Doc.Editor.SetImpliedSelection(new[] { line });
            Editor.Answers.Enqueue(PromptStatus.Cancel);
            var scene = new ACADScene(Doc);

            ICollection<Ename> picked = scene.SelectEntities("Select", null, out Scene3DErrorCode e);

            Assert.Equal(Scene3DErrorCode.UserInterrupt, e);
            Assert.Empty(picked);
            Assert.Equal(new[] { line }, Doc.Editor.SelectImplied().Value.GetObjectIds());

            // A blank prompt with a help callback is refused before prompting: the call gives null
            // and ParameterError, unlike the empty result of a cancelled prompt.
            Assert.Null(scene.SelectEntities(" ", () => { }, out e));
            Assert.Equal(Scene3DErrorCode.ParameterError, e);
        }

        [Fact]
        public void SelectPointGivesTheUcsPointInWorldCoordinatesAndTheDefaultOnItsKeyword()
        {
            // The UCS is shifted by 10 along world X, so the UCS pick (1,2,3) comes back as world
            // (11,2,3).
            Doc.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(10, 0, 0));
            var scene = new ACADScene(Doc);
            Editor.Answers.Enqueue(new Point3d(1, 2, 3));

            Cpl_Net.Point3d p = scene.SelectPoint("Point", null, out Scene3DErrorCode e);

            Assert.Equal(Scene3DErrorCode.OK, e);
            Assert.Equal(new[] { 11.0, 2.0, 3.0 }, new[] { p.x, p.y, p.z });

            var def = new Cpl_Net.Point3d(5, 6, 7);
            // PromptStatus.None (Enter) takes the supplied default; the result is a new object
            // with the same coordinates, not the default instance.
            Editor.Answers.Enqueue(PromptStatus.None);
            Cpl_Net.Point3d taken = scene.SelectPoint("Point", null, out e, def);
            Assert.Equal(Scene3DErrorCode.NoError, e);
            Assert.NotSame(def, taken);
            Assert.Equal(new[] { 5.0, 6.0, 7.0 }, new[] { taken.x, taken.y, taken.z });

            Editor.Answers.Enqueue(PromptStatus.Cancel);
            Assert.Null(scene.SelectPoint("Point", null, out e));
            Assert.Equal(Scene3DErrorCode.UserInterrupt, e);
        }

        [Fact]
        public void SelectDirectionGivesTheWorldVectorFromTheBasePoint()
        {
            Doc.Editor.CurrentUserCoordinateSystem = Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);
            // the base point (1,0,0) is (0,-1,0) in the UCS; the pick (0,2,0) lies 3 along the UCS Y axis from it, which is world -X
            Editor.Answers.Enqueue(new Point3d(0, 2, 0));

            // The base point is given in world coordinates and the result is the world vector from
            // it to the pick.
            Cpl_Net.Vector3d v = new ACADScene(Doc).SelectDirection(new Cpl_Net.Point3d(1, 0, 0), "Direction", null, out Scene3DErrorCode e);

            Assert.Equal(Scene3DErrorCode.NoError, e);
            Assert.Equal(-3.0, v.x, 9);
            Assert.Equal(0.0, v.y, 9);
            Assert.Equal(0.0, v.z, 9);
        }

        [Fact]
        public void EnameAndObjectIdConvertBothWaysKeepingNullSlots()
        {
            ObjectId line = Add(new Line(Point3d.Origin, new Point3d(1, 1, 0)));

            // ObjectId.Null maps to a null Ename, and both a null Ename and a default-constructed
            // one map back to ObjectId.Null.
            Assert.Null(ACADScene.ToEname(ObjectId.Null));
            Assert.Equal(ObjectId.Null, ACADScene.ToObjectId(null));
            Assert.Equal(ObjectId.Null, ACADScene.ToObjectId(new Ename()));
            Ename e = ACADScene.ToEname(line);
            Assert.Equal(line, ACADScene.ToObjectId(e));
            // The list conversion keeps a null entry in its slot as ObjectId.Null rather than
            // dropping it, so positions still match.
            Assert.Equal(new[] { line, ObjectId.Null }, RalvoNor.Extensions.EnameExtensions.ToObjectIds(new[] { e, null }));
        }

        [Fact]
        public void SelectDistanceGivesItsDefaultOnEnter()
        {
            // Enter at the distance prompt takes the default given to SelectDistance.
            Editor.Answers.Enqueue(PromptStatus.None);

            double d = new ACADScene(Doc).SelectDistance("Width", 2.5, null, out Scene3DErrorCode e);

            Assert.Equal(Scene3DErrorCode.NoError, e);
            Assert.Equal(2.5, d);
        }
    }

    /// <summary>The scene's view and document: zoom to entities, actions queued under the document lock.</summary>
    [Collection("Host")]
    public class SceneViewTests : SceneTestBase
    {
        [Fact]
        public void NavigateToFramesOnlyTheEntitiesFarFromTheOrigin()
        {
            // The line spans 10 units from (1000,500) to (1010,500), so its midpoint is
            // (1005,500,0).
            ObjectId line = Add(new Line(new Point3d(1000, 500, 0), new Point3d(1010, 500, 0)));

            new ACADScene(Doc).NavigateTo(new[] { ACADScene.ToEname(line) }, false);

            var view = new Autodesk.AutoCAD.GraphicsSystem.View();
            // The view is read back from viewport 2 after NavigateTo has set it.
            Doc.GraphicsManager.SetViewFromViewport(view, 2);
            Assert.Equal(new Point3d(1005, 500, 0), view.Target);
            // A width of 10 / 0.9 ≈ 11.11 means the 10-unit extents fill 90 percent of the view's
            // width.
            Assert.Equal(10 / 0.9, view.FieldWidth, 6);
        }

        [Fact]
        public async System.Threading.Tasks.Task ActionThatThrowsReleasesTheLockForTheNextAction()
        {
            var scene = new ACADScene(Doc);
            // Record.ExceptionAsync captures the thrown exception so the test can go on and queue
            // a second action.
            await Record.ExceptionAsync(() => scene.ExecuteAsync(() => throw new InvalidOperationException()));
            bool ran = false;

            // This action must still run after the failed one, which only happens if the document
            // lock taken for the first action was released.
            await scene.ExecuteAsync(() => ran = true);

            Assert.True(ran);
        }
    }
}
