// Stands in for the platform's matrix: setting the translation alone.
namespace Cpl_Net
{
    public partial class Matrix3d
    {
        /// <summary>Replaces the translation, keeping the rest; returns this matrix.</summary>
        public Matrix3d setTranslation(Vector3d v)
        {
            this[0, 3] = v.x;
            this[1, 3] = v.y;
            this[2, 3] = v.z;
            return this;
        }
    }
}
