// Stands in for the platform's point: moving it in place.
namespace Cpl_Net
{
    public partial class Point3d
    {
        /// <summary>Moves this point in place and returns it.</summary>
        public Point3d move(Vector3d v)
        {
            x += v.x;
            y += v.y;
            z += v.z;
            return this;
        }
    }
}
