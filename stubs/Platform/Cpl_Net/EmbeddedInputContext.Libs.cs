// Stands in for the platform's interactive input in the drawing: a block dragged like the entities it is drawn with.
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class EmbeddedInputContext : InputContext
    {
        /// <summary>The position and rotation asked as for dragged entities (the block is not drawn here).</summary>
        public override TransformationResult RequestTransform(string blockName, Point3d basePoint, Radians rotation, List<TransformationType> types, TransformationOptions options)
        {
            return RequestTransform(new Ename[0], basePoint, rotation, types.ToArray(), options);
        }
    }
}
