// Stands in for the platform's interactive transformation request: steps answered from the editor's queue.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    /// <summary>
    /// One interactive transformation: each step takes the kind next in the order. The user's input is the next
    /// queued editor answer: a vector moves, a number (radians) rotates about the view direction, true mirrors
    /// across the plane of the view direction; a status (or no answer) cancels.
    /// </summary>
    public partial class TransformationRequest : IDisposable
    {
        private readonly IsolatedInputContext _Context;
        private readonly TransformationType[] _Order;
        private int _Step;

        internal TransformationRequest(IsolatedInputContext context, TransformationType[] order)
        {
            _Context = context;
            _Order = order;
        }

        public TransformationStepResult Next()
        {
            if (_Step >= _Order.Length)
            {
                return TransformationStepResult.finished;
            }
            object answer = Editor.Answers.Count > 0 ? Editor.Answers.Dequeue() : PromptStatus.Cancel;
            Matrix3d step;
            switch (answer)
            {
                case Vector3d v:
                    step = new Matrix3d().setToTranslation(v);
                    break;
                case Point3d p:
                    step = new Matrix3d().setToTranslation(p.asVector());
                    break;
                case double angle:
                    step = new Matrix3d().setToRotation(angle, _Context.ViewDirection);
                    break;
                case bool mirror:
                    step = mirror ? Mirror(_Context.ViewDirection) : new Matrix3d();
                    break;
                default:
                    return TransformationStepResult.cancelled;
            }
            _Context.Transformation = step.multiply(_Context.Transformation);
            _Step++;
            return _Step < _Order.Length ? TransformationStepResult.Continue : TransformationStepResult.finished;
        }

        /// <summary>Reflection across the plane through the origin with the normal.</summary>
        private static Matrix3d Mirror(Vector3d normal)
        {
            Vector3d n = new Vector3d(normal).normalize();
            var m = new Matrix3d();
            double[] a = { n.x, n.y, n.z };
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m[i, j] = (i == j ? 1.0 : 0.0) - 2 * a[i] * a[j];
                }
            }
            return m;
        }

        public void Dispose()
        {
        }
    }
}
