// Stands in for the platform's interactive transformation of emplaced objects (the jig).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    public partial class IsolatedInputContext : IDisposable
    {
        private readonly List<string> _Emplaced = new List<string>();

        /// <summary>The names of the blocks shown while transforming.</summary>
        public IReadOnlyList<string> Emplaced => _Emplaced;

        /// <summary>The direction the user looks along.</summary>
        public Vector3d ViewDirection { get; set; } = Vector3d.kZAxis;

        /// <summary>The system the input is taken in (plane to world).</summary>
        public Matrix3d CoordinateSystem { get; set; } = new Matrix3d();

        /// <summary>The transformation made so far, in world coordinates.</summary>
        public Matrix3d Transformation { get; internal set; } = new Matrix3d();

        public bool IsDisposed { get; private set; }

        public void Emplace(string blockName)
        {
            _Emplaced.Add(blockName);
        }

        public TransformationRequest CreateTransformationRequest(TransformationType[] order)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }
            return new TransformationRequest(this, order);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
