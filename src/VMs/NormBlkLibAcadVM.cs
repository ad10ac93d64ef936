/*
 * Provides the AutoCAD side of the block library view model, turning picked curves into a new
 * library block and placing an existing library block in model space. CreateNewBlock asks for the
 * curves and then a base point. It moves those entities into a new unnamed block record, shifts
 * them so the base point becomes the block origin, commits, and hands the record's name to
 * DrawingLibrary. InsertBlock adds a reference to the named block at the origin and lets the user
 * place and rotate it. Both steps share one transaction, so the reference is kept only if the user
 * does not cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cpl_Net;
using Ath_CSharp.Interfaces;
using PLATIUM.Model.Libraries.BlockLibrary;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using RalvoNor.Helpers;
using NetCommands;
using AcEntity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;

namespace RalvoNor.VMs
{
    internal class NormBlkLibAcadVM : NormBlkLibVM
    {
        public NormBlkLibAcadVM(BlockLibrary blockLibrary)
            : base(blockLibrary)
        {
        }
        #region Overrides of NormBlkLibVM

        /// <summary>
        /// Returns null if no curves are selected or no base point is given. Both prompts run
        /// before the transaction starts, so an early return writes nothing to the drawing.
        /// </summary>
        protected sealed override Block CreateNewBlock()
        {
            string internalName;
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            var scene = new ACADScene(Application.DocumentManager.MdiActiveDocument);
            using (editor.StartUserInteraction(this.WindowHandle))
            {
                Scene3DErrorCode dummy;
                // The selection error code is not inspected here; only a null or empty result ends
                // the command.
                ICollection<Ename> ents = scene.SelectEntities("\nKonturen wählen", null, out dummy, SelectionFilterType.Curves);
                if (ents == null || ents.Count <= 0)
                {
                    return null;
                }

                Cpl_Net.Point3d origin = scene.SelectPoint("\nBasispunkt des Blocks angeben", this.HelpAction, out dummy, null);
                if (ReferenceEquals(origin, null))
                    return null;

                Database db = Application.DocumentManager.CurrentDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The new record's Name is read at the end of the transaction and is the only
                    // link passed on to the library.
                    var blockTableRecord = BlockHelper.CreateUnnamedBlock(tr, db);
                    blockTableRecord.UpgradeOpen();

                    var objIds = ACADScene.ToObjectIds(ents.ToArray());
                    var objIdCollection = new ObjectIdCollection(objIds);
                    // AssumeOwnershipOf moves the picked entities into the block record rather
                    // than copying them, so they leave the space they were picked from.
                    blockTableRecord.AssumeOwnershipOf(objIdCollection);

                    // Displacing every entity by the negated base point makes that point the block
                    // origin. For example, with base point (10,5,0), a line starting at (10,5,0)
                    // now starts at (0,0,0).
                    Matrix3d matrix = Matrix3d.Displacement(new Vector3d(-origin.x, -origin.y, -origin.z));
                    foreach (ObjectId id in objIds)
                    {
                        using (var entity = tr.GetObject(id, OpenMode.ForWrite) as AcEntity)
                        {
                            entity.TransformBy(matrix);
                        }
                    }

                    // The name is taken while the record is still open in the transaction, before
                    // Commit.
                    internalName = blockTableRecord.Name;
                    tr.Commit();
                }
            }

            // The library entry is created only after the block record has been committed to the
            // database.
            return DrawingLibrary.CreateNewBlock(internalName);
        }

        protected sealed override void InsertBlock(Block selectedBlock)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Application.DocumentManager.MdiActiveDocument;
            Editor editor = doc.Editor;
            using (editor.StartUserInteraction(this.WindowHandle))
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    string blockname = selectedBlock.InternalName;
                    BlockTable bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = bt[blockname].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    BlockTableRecord btrm = bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                    // The reference starts at the origin with no rotation, so the position and
                    // angle returned by the drag can be applied directly as one transform.
                    var br = new BlockReference(new Point3d(0, 0, 0), btr.Id);
                    btrm.AppendEntity(br);
                    tr.AddNewlyCreatedDBObject(br, true);

                    TransformationResult res = null;
                    using (InputContext inputContext = new EmbeddedInputContext())
                    {
                        // The user drags the block through a place step and then a rotate step,
                        // starting from the origin with zero rotation. An empty answer to the
                        // place step is not accepted.
                        res = inputContext.RequestTransform(blockname, Cpl_Net.Point3d.kOrigin, new Radians(0.0),
                            new List<TransformationType>
                            {
                                TransformationType.Place, 
                                TransformationType.Rotate,
                            },
                            new TransformationOptions()
                                .InitialFocus(true)
                                .Allow3dCoordinates(true)
                                .HighlightDraggedEntity(false)
                                .AllowNullResponse(Category.Place, false));
                    }

                    if (!res.Canceled)
                    {
                        Cpl_Net.Vector3d pos = res.Position.asVector();
                        Matrix3d mat = Matrix3d.Displacement(new Vector3d(pos.x, pos.y, pos.z));
                        // In the product, the rotation on the right applies first, about Z through
                        // the origin, and then the displacement. With 90° and position (100,0,0),
                        // a block point at (1,0,0) goes to (0,1,0) and then to (100,1,0).
                        mat = mat * Matrix3d.Rotation(res.Rotation.Value, Vector3d.ZAxis, Point3d.Origin);
                        using (var entity = tr.GetObject(br.Id, OpenMode.ForWrite) as AcEntity)
                        {
                            entity?.TransformBy(mat);
                        }

                        tr.Commit();
                    }
                    else
                    {
                        // Aborting also discards the reference appended above, so a cancelled
                        // insert leaves model space unchanged.
                        tr.Abort();
                    }
                }
            }
        }

        #endregion
    }
}
