/*
 * Exports one AutoCAD 3D solid to a STEP file by walking its boundary representation, and offers a
 * command entry point that hands the work to a LISP function. Run only invokes that function and
 * raises the Active flag while it runs. ExportStepSolid opens the solid read-only in a transaction
 * it always aborts, then ExportStepFile does the writing in two passes. The first pass registers
 * and writes every edge curve. The second pass finds those edges by index to build oriented edges,
 * loops, base surfaces and advanced faces, so the edge pass must finish before any face is
 * handled.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Windows;
using Surface = Autodesk.AutoCAD.Geometry.Surface;
using Face = Autodesk.AutoCAD.BoundaryRepresentation.Face;
using Edge = Autodesk.AutoCAD.BoundaryRepresentation.Edge;
using LispDataType = Autodesk.AutoCAD.Runtime.LispDataType;

namespace RalvoNor.Commands
{
    /// <summary>
    /// Command object whose Active result reports whether Run is in progress.
    /// </summary>
    internal class StepExportCmd : CPL.ICommand
    {
        /// <summary>
        /// Set at the start of Run and cleared after the invoke, including when the invoke throws,
        /// because the catch block swallows the exception.
        /// </summary>
        private bool _Active;

        public bool Active()
        {
            return this._Active;
        }

        /// <summary>
        /// Calls the LISP function through Application.Invoke and returns 1 in every case, whether
        /// the call succeeds or fails.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            this._Active = true;
            try
            {
                ResultBuffer args = new ResultBuffer();
                // The first buffer element names the LISP function to invoke, and the nil that
                // follows is its only argument.
                args.Add(new TypedValue((int)LispDataType.Text, "ath_step_export_data"));
                args.Add(new TypedValue((int)LispDataType.Nil));
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(args);
            }
            catch (System.Exception ex)
            {
                // A failure is shown to the user in a message box and also written to the console
                // with the full exception text.
                MessageBox.Show(string.Format("{0}", ex.Message));
                Console.WriteLine(string.Format("\n{0} Second exception caught.", ex));
            }
            this._Active = false;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            return 1;
        }

        /// <summary>
        /// Returns 1 when the file was written and 0 when the id does not open as a Solid3d. The
        /// transaction is aborted in the finally block because it only reads.
        /// </summary>
        public int ExportStepSolid(ObjectId solidId, string fileName)
        {
            using (OpenCloseTransaction closeTransaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    // The as cast gives null for any non-solid entity, and ExportStepFile turns
                    // that null into a 0 result.
                    using (Solid3d solid = closeTransaction.GetObject(solidId, OpenMode.ForRead) as Solid3d)
                        return this.ExportStepFile(solid, fileName) ? 1 : 0;
                }
                finally
                {
                    closeTransaction.Abort();
                }
            }
        }

        /// <summary>
        /// Returns false only for a null solid. Geometry and IO exceptions propagate to the caller.
        /// </summary>
        private bool ExportStepFile(Solid3d solid, string filename)
        {
            if (solid == null)
                return false;

            using (Brep brep = new Brep(solid))
            {
                using StepExporter stepExporter = new StepExporter(filename);

                // Edge pass: each supported curve is handed to the exporter so face loops can find
                // it later. Curves that are not lines, circular arcs, elliptical arcs or NURBS add
                // nothing.
                foreach (Edge edge in brep.Edges)
                {
                    Curve3d curve = edge.Curve;
                    // B-rep edges often carry an external wrapper, so the native curve is taken
                    // before matching on concrete types. The face pass unwraps the same way, so
                    // its lookups compare the same kind of curve.
                    if (curve is ExternalCurve3d externalCurve3d)
                        curve = externalCurve3d.NativeCurve;

                    switch (curve)
                    {
                        case LineSegment3d lineSegment3d:
                            stepExporter.AddLine(lineSegment3d);
                            break;
                        case CircularArc3d circularArc3d:
                            stepExporter.AddCircle(circularArc3d);
                            break;
                        case EllipticalArc3d ellipticalArc3d:
                            stepExporter.AddEllipse(ellipticalArc3d);
                            break;
                        case NurbCurve3d nurbCurve3d:
                            stepExporter.AddNurbs(nurbCurve3d);
                            break;
                    }
                }

                // Edge entities are written before any face entity that refers to them.
                stepExporter.WriteStep();

                List<StepId> faceIds = new List<StepId>();
                foreach (Face face in brep.Faces)
                {
                    FaceLoopCollection loops = face.Loops;
                    // The cast throws InvalidCastException if a face surface is not an
                    // ExternalBoundedSurface. The using block disposes the base surface after each
                    // face.
                    using (Surface internalBaseSurface = ((ExternalBoundedSurface)face.Surface).BaseSurface)
                    {
                        List<StepId> boundIds = new List<StepId>();
                        // sameSense is overwritten by every loop; the face sense below takes the
                        // value of the exterior loop.
                        bool sameSense = true;
                        bool faceSense = true;
                        BaseGeometryKind baseGeometryKind = BaseGeometryKind.Undefined;
                        // The +Z defaults remain for surface kinds not matched below. Such faces
                        // get no basis and are dropped at the end.
                        Vector3d surfaceNormal = new Vector3d(0.0, 0.0, 1.0);
                        Vector3d referenceAxis = new Vector3d(0.0, 0.0, 1.0);

                        switch (internalBaseSurface)
                        {
                            case Torus torus:
                                baseGeometryKind = BaseGeometryKind.Torus;
                                surfaceNormal = torus.AxisOfSymmetry;
                                referenceAxis = torus.AxisOfSymmetry;
                                break;
                            case Cone cone:
                                baseGeometryKind = BaseGeometryKind.Cone;
                                surfaceNormal = cone.AxisOfSymmetry;
                                referenceAxis = cone.AxisOfSymmetry;
                                break;
                            case Plane plane:
                                baseGeometryKind = BaseGeometryKind.Plane;
                                surfaceNormal = plane.Normal;
                                referenceAxis = surfaceNormal;
                                // Two separate flips apply: referenceAxis follows a reversed plane
                                // normal and drives the loop winding test, while surfaceNormal
                                // follows face orientation and drives the single-arc test.
                                if (plane.IsNormalReversed)
                                    referenceAxis = plane.Normal.Negate();
                                if (face.IsOrientToSurface)
                                    surfaceNormal = surfaceNormal.Negate();
                                break;
                            case Cylinder cylinder:
                                baseGeometryKind = BaseGeometryKind.Cylinder;
                                surfaceNormal = cylinder.AxisOfSymmetry;
                                referenceAxis = cylinder.ReferenceAxis;
                                break;
                        }

                        foreach (BoundaryLoop boundaryLoop in loops)
                        {
                            Vector3d? arcNormal = null;
                            List<int> edgeIndices = new List<int>();
                            foreach (Edge edge in boundaryLoop.Edges)
                            {
                                Curve3d curve = edge.Curve;
                                ExternalCurve3d externalCurve3d = curve as ExternalCurve3d;
                                Curve3d curve3d = externalCurve3d != null ? externalCurve3d.NativeCurve : curve;
                                int index = -1;
                                stepExporter.FindEdgeIndex(curve3d, ref index);
                                edgeIndices.Add(index);
                                if (!arcNormal.HasValue && curve3d is CircularArc3d)
                                    arcNormal = ((CircularArc3d)curve3d).Normal;
                            }
                            List<StepId> edgeIds = new List<StepId>();
                            // A one-edge loop, such as a full circle, is oriented by comparing the
                            // arc normal with surfaceNormal. For example, arc normal (0,0,1)
                            // against surfaceNormal (0,0,-1) gives a dot product of -1, so the
                            // orientation is false. With no arc, the orientation is true.
                            if (edgeIndices.Count == 1)
                            {
                                bool orientation = !arcNormal.HasValue || arcNormal.Value.DotProduct(surfaceNormal) > 0.0;
                                sameSense = orientation;
                                StepId stepId = stepExporter.WriteOrientedEdge(edgeIndices[0], orientation);
                                edgeIds.Add(stepId);
                            }
                            else
                            {
                                // For multi-edge loops the edge endpoints are gathered into a
                                // polygon. If it winds counterclockwise about referenceAxis, the
                                // loop sense is false.
                                List<Point3d> edgePoints = new List<Point3d>();
                                foreach (int edgeRef in edgeIndices)
                                    stepExporter.PolyAdd(edgePoints, edgeRef);
                                sameSense = !StepExporter.IsCounterClockwise(edgePoints, referenceAxis);
                                foreach (int edgeRef in edgeIndices)
                                {
                                    // Each edge is oriented against the shared point list, so the
                                    // edge order in edgeIndices must match the order used to build
                                    // the polygon.
                                    StepId stepId = stepExporter.WriteOrientedEdge(edgePoints, edgeRef);
                                    edgeIds.Add(stepId);
                                }
                            }
                            if (boundaryLoop.LoopType == LoopType.LoopExterior)
                                faceSense = sameSense;
                            // A loop with no edges writes no bound.
                            if (edgeIds.Count > 0)
                                boundIds.Add(stepExporter.WriteLoopAndFace(face, edgeIds, boundaryLoop.LoopType, sameSense));
                        }
                        // The cast at the top of the loop already requires an
                        // ExternalBoundedSurface, so this resolves to the unwrapped base surface.
                        Surface surface = face.Surface is ExternalBoundedSurface ? internalBaseSurface : face.Surface;
                        StepId basis = null;
                        switch (baseGeometryKind)
                        {
                            case BaseGeometryKind.Plane:
                                basis = stepExporter.WritePlane(surface as Plane);
                                break;
                            case BaseGeometryKind.Cylinder:
                                basis = stepExporter.WriteCylinder(surface as Cylinder);
                                break;
                            case BaseGeometryKind.Cone:
                                basis = stepExporter.WriteCone(surface as Cone);
                                break;
                            case BaseGeometryKind.Torus:
                                basis = stepExporter.WriteTorus(surface as Torus);
                                break;
                        }
                        // Only plane, cylinder, cone and torus faces produce a basis. Other faces
                        // are left out of the shell.
                        if (basis != null)
                            faceIds.Add(stepExporter.WriteAdvancedFace(boundIds, basis, faceSense));
                    }
                }
                // All accepted faces form a single closed shell, and WriteClose completes the file
                // from that shell id before the exporter is disposed.
                StepId shellId = stepExporter.WriteClosedShell(new ClosedShell(faceIds));
                stepExporter.WriteClose(shellId);
            }
            return true;
        }

        /// <summary>
        /// Marks which analytic surface kind a face uses, so the matching STEP surface writer is
        /// chosen. Undefined means the face is skipped.
        /// </summary>
        private enum BaseGeometryKind
        {
            Undefined,
            Plane,
            Cylinder,
            Cone,
            Torus,
        }
    }
}
