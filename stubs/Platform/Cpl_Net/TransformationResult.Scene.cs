// Stands in for the platform's result of an interactive transformation.
namespace Cpl_Net
{
    public partial class TransformationResult
    {
        public TransformationResult(bool canceled, Point3d position, Radians rotation)
        {
            Canceled = canceled;
            Position = position;
            Rotation = rotation;
        }

        public bool Canceled { get; }

        public Point3d Position { get; }

        public Radians Rotation { get; }
    }
}
