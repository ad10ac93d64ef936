// Stands in for the platform's stepwise interactive transformation: one kind of change per step, in the policy's order.
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    public partial class TransformationRequest
    {
        private readonly TransformationTypePolicy _Policy;
        private int _Step;

        public TransformationRequest(TransformationTypePolicy policy)
        {
            _Policy = policy;
        }

        /// <summary>The block being placed (may be null).</summary>
        public string BlockName { get; set; }

        /// <summary>The placement, changed by each step.</summary>
        public Matrix3d Transformation { get; set; } = new Matrix3d();

        /// <summary>
        /// Asks for the next kind of change: a move to a point, a turn towards a point (about the placement's origin),
        /// a reflection (keyword Ja) across the placement's XZ plane. Cancel cancels; another command taking over the
        /// prompt interrupts, and the step is asked again on the next call.
        /// </summary>
        public TransformationStepResult Next()
        {
            if (_Step >= _Policy.Order.Length)
            {
                return TransformationStepResult.finished;
            }
            Point3d origin = Transformation.translation().asPoint();
            PromptStatus status;
            switch (_Policy.Order[_Step])
            {
                case TransformationType.Translation:
                    PromptPointResult moved = Prompt.PointResult("Position", origin);
                    status = moved.Status;
                    if (status == PromptStatus.OK)
                    {
                        Transformation = new Matrix3d(Transformation).setTranslation(new Vector3d(moved.Value.X, moved.Value.Y, moved.Value.Z));
                    }
                    break;
                case TransformationType.Rotation:
                    PromptPointResult turned = Prompt.PointResult("Drehung", origin);
                    status = turned.Status;
                    if (status == PromptStatus.OK)
                    {
                        double angle = Main.angle(origin, new Point3d(turned.Value.X, turned.Value.Y, turned.Value.Z));
                        double current = Main.angle(Point3d.kOrigin, Transformation.axis(0).asPoint());
                        Transformation = new Matrix3d().setToRotation(angle - current, Vector3d.kZAxis, origin).multiply(Transformation);
                    }
                    break;
                default:
                    Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                    PromptResult mirrored = editor.GetKeywords("\nSpiegeln [Ja/Nein]: ", "Ja", "Nein");
                    status = mirrored.Status;
                    if (status == PromptStatus.OK && mirrored.StringResult == "Ja")
                    {
                        var mirror = new Matrix3d();
                        mirror[1, 1] = -1;
                        Transformation = Transformation.multiply(mirror);
                    }
                    break;
            }
            switch (status)
            {
                case PromptStatus.OK:
                    _Step++;
                    return _Step >= _Policy.Order.Length ? TransformationStepResult.finished : TransformationStepResult.Continue;
                case PromptStatus.Other:
                case PromptStatus.Modeless:
                    return TransformationStepResult.interrupted;
                default:
                    return TransformationStepResult.cancelled;
            }
        }
    }
}
