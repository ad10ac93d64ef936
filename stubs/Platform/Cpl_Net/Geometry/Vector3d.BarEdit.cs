// Stands in for the platform's vector: the sum the bar editors use.
namespace Cpl_Net
{
    public partial class Vector3d
    {
        /// <summary>The sum, as a new vector.</summary>
        public Vector3d sum(Vector3d v) => new Vector3d(x + v.x, y + v.y, z + v.z);
    }
}
