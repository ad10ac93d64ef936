/*
 * Command that lets the user design auxiliary construction geometry in a modal dialog and then
 * place it in the drawing. On OK, the vertices from the current part view model are scaled from
 * millimetres to the document unit, turned into entities by AuxiliaryConstructionBuilder, and
 * passed to an interactive move and rotate request. The chosen position and rotation are applied
 * to every created entity inside one database transaction, which is committed only if the
 * placement was not cancelled. Edit and initFavObj are not supported and throw.
 */
using Ath_CSharp.VMs;
using Ath_CSharp.Views.Ath_K3DForm;
using RalvoNor.Model.Scene;
using RalvoNor.VMs;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using CPL;
using Cpl_Net;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.GdxFolder;
using NetCommands;
using System;
using RalvoNor.Extensions;

namespace RalvoNor.Commands
{
    class AuxConstructionsCmd : IObjCommand
    {
        private bool _Active;

        public int Edit(Ename ename)
        {
            throw new NotSupportedException();
        }
        public bool initFavObj(int Index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Created on the first Run and reused afterwards, so the dialog keeps its state between
        /// invocations on this command instance.
        /// </summary>
        private AuxiliaryConstrACADVM CurrentVM
        {
            get;
            set;
        }

        public int Run(string helpTopic)
        {
            _Active = true;

            if (CurrentVM == null)
                CurrentVM = new AuxiliaryConstrACADVM();

            AuxiliaryConstructionView view = new AuxiliaryConstructionView();
            CurrentVM.WindowTitle = new Message("AUX_CONSTR_033", "Konstruktionshilfen");
            CurrentVM.HelpTopic = helpTopic;
            view.DataContext = CurrentVM;
            var exitStatus = view.ShowModalWindow(null, true, true);
            if (exitStatus == (int)DialogReturnValues.OK)
            {
                VertexArray vertices = CurrentVM.CurrentPartVM.GetGeometry();
                // Nothing is built when the part yields no geometry; the dialog's exit status is
                // still returned.
                if (vertices != null && vertices.len() > 0)
                {
                    var unit = DocumentSettingsVM.Instance.Unit;
                    //VMs and controls work always in mm scale
                    double scaleFactor = 1.0;
                    // Starting from 1.0, the conversion turns one millimetre into the document
                    // unit, giving one uniform factor for all vertices.
                    Main.acad_unit_cv(ref scaleFactor, lUnit.kMillimeter, unit);
                    Cpl_Net.Matrix3d scaleMatrix = new Cpl_Net.Matrix3d();
                    scaleMatrix.setToScaling(scaleFactor);
                    vertices.transformBy(scaleMatrix);

                    var transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();

                    using (transaction)
                    {
                        try
                        {
                            Ename[] objIds = AuxiliaryConstructionBuilder.run(vertices);

                            //TransformationMove with Rotation
                            TransformationResult res = null;
                            // The input context is disposed as soon as the request returns; the
                            // position and rotation it reported are used afterwards.
                            using (EmbeddedInputContext inputContext = new EmbeddedInputContext())
                                res = inputContext.RequestTransform(objIds,
                                        Cpl_Net.Point3d.kOrigin, new Radians(0.0),
                                        new TransformationType[] { TransformationType.kMove, TransformationType.kRotation },
                                        (new TransformationOptions()).InitialFocus().Allow3dCoordinates().HighlightDraggedEntity(false).AllowNullResponse(Category.Place));

                            if (!res.Canceled)
                            {
                                var oids = objIds.ToObjectIds();
                                //Move and rotate CreatedEntities
                                Cpl_Net.Vector3d posVector = res.Position.asVector();
                                var moveTransformation = Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(new Autodesk.AutoCAD.Geometry.Vector3d(posVector.x, posVector.y, posVector.z));

                                var rotTransformation = Autodesk.AutoCAD.Geometry.Matrix3d.Rotation(res.Rotation.Value, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, Autodesk.AutoCAD.Geometry.Point3d.Origin);

                                // The product applies the rotation first, about the world origin
                                // and Z axis, then the displacement: a point at (1,0,0) with a 90
                                // degree rotation and position (10,0,0) ends at (10,1,0).
                                var transformationMatrix = moveTransformation * rotTransformation;

                                foreach (var oid in oids)
                                {
                                    using (DBObject dbObject = transaction.GetObject(oid, OpenMode.ForWrite))
                                    {
                                        // Objects that are not entities are opened for write but
                                        // left unchanged.
                                        if (dbObject is Entity entity)
                                        {
                                            entity.TransformBy(transformationMatrix);
                                        }
                                    }
                                }

                                transaction.Commit();
                            }
                            else
                            {
                                transaction.Abort();
                            }
                        }
                        catch (Exception exc)
                        {
                            // Any failure while building, placing or transforming is logged and
                            // rolls the transaction back; the dialog's exit status is still
                            // returned.
                            ExceptionLogger.logException(exc);
                            transaction.Abort();
                        }
                    }
                }


            }

            _Active = false;
            return exitStatus;

        }

        public bool Active()
        {
            return _Active;
        }
    }

}
