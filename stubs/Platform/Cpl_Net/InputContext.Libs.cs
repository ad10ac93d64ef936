// Stands in for the platform's interactive input: dragging a block into place.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public abstract partial class InputContext : IDisposable
    {
        /// <summary>Lets the user place (and turn) the block from the base point.</summary>
        public abstract TransformationResult RequestTransform(string blockName, Point3d basePoint, Radians rotation, List<TransformationType> types, TransformationOptions options);

        public virtual void Dispose()
        {
        }
    }
}
