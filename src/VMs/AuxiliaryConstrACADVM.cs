/*
 * Prompts in the active AutoCAD drawing for a distance, an angle, or a baseline polyline with a
 * chosen side, and returns the values to the base view model. Each prompt first moves focus to the
 * drawing view. GetBaseline runs inside ExecuteWithUserInteraction and an embedded input context.
 * It returns null unless the user gives at least two points and a side.
 */
using System;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Ath_CSharp.VMs.Ath_K3DForm;
using Cpl_Net;


namespace RalvoNor.VMs
{
    public class AuxiliaryConstrACADVM : AuxiliaryConstrVM
    {
        /// <summary>
        /// An empty prompt text falls back to a standard request. A cancelled prompt returns -1
        /// instead of a distance.
        /// </summary>
        public override double GetDistance(string promptText)
        {
            Utils.SetFocusToDwgView();
            if (promptText == "") {
                promptText = "Pick two points:";
            }
            PromptDistanceOptions opt = new PromptDistanceOptions("\n" + promptText);
            opt.DefaultValue = -1;
            var result = Application.DocumentManager.MdiActiveDocument.Editor.GetDistance(opt);
            if (result.Status == PromptStatus.Cancel) {
                return -1;
            }
            return result.Value;
        }


        /// <summary>
        /// Unlike GetDistance, any status other than OK throws, including a cancel, so callers must
        /// catch it to handle an aborted pick.
        /// </summary>
        public override Radians GetAngle(string promptText)
        {
            Utils.SetFocusToDwgView();
            if (promptText == "") {
                promptText = "Pick two points:";
            }
            PromptAngleOptions opt = new PromptAngleOptions("\n" + promptText);
            opt.DefaultValue = -1;
            var result = Application.DocumentManager.MdiActiveDocument.Editor.GetAngle(opt);
            if (result.Status != PromptStatus.OK) {
                throw new Exception($"GetAngle result not OK ({result.ToString()})");
            }
            return new Radians(result.Value);
        }


        public override Tuple<Cpl_Net.VertexArray, Orientation> GetBaseline()
        {
            // Stays null when the user cancels or picks fewer than two points. It is set only once
            // a side is known.
            Tuple<VertexArray, Orientation> result = null;

            this.ExecuteWithUserInteraction(() => {
                using (var ctx = new EmbeddedInputContext()) {
                    Point3d[] polyline;
                    if ((polyline = ctx.RequestPolyline()).Length > 1) {

                        Point3dArray polylineArr = new Point3dArray();
                        foreach (var point in polyline) {
                            polylineArr.append(point);
                        }

                        var baseline = new VertexArray();
                        baseline.fromPoints(polylineArr);

                        var message = new Message("K3006", "Seite für Neigung angeben");
                        Cpl_Net.Message[] dummies = { };

                        Orientation side = Orientation.Parallel;

                        // Repeats the side request until the offset falls clearly to one side. A
                        // reply that is neither a value nor a cancel also loops.
                        while (side == Orientation.Parallel) {
                            var sideResult = ctx.RequestOffset(message, polyline[0], dummies, "~_K3D_FORM");
                            if (sideResult.IsCanceled()) {
                                return;
                            } else if (sideResult.IsValue()) {
                                var offset = sideResult.Value();
                                // The normal comes from the first segment's direction multiplied
                                // with the Z axis. The sign of the offset's dot product with it
                                // picks Right when positive and Left when negative. Zero means the
                                // point lies on the segment's line, so the prompt is shown again.
                                var normal = polyline[1].subtract(polyline[0]).multiply(Cpl_Net.Vector3d.kZAxis);
                                var sideValue = offset.dotProduct(normal);
                                if (sideValue > 0) {
                                    side = Orientation.Right;
                                } else if (sideValue < 0) {
                                    side = Orientation.Left;
                                } else {
                                    continue;
                                }
                                // Shifts the baseline by its negated first vertex so it starts at
                                // the origin. For example, a start at (10, 5, 0) moves every
                                // vertex by (-10, -5, 0).
                                var baselineStart = baseline.getVertex(0).p1;
                                baseline.move(baselineStart.asVector().scale(-1));

                                result = new Tuple<VertexArray, Orientation>(baseline, side);
                            }
                        }
                    }
                }
            });
            return result;
        }
    }
}
