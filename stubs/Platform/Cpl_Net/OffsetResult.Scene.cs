// Stands in for the platform's answer to an offset request: cancelled, or a vector.
namespace Cpl_Net
{
    public partial class OffsetResult
    {
        private readonly Vector3d _Value;

        public OffsetResult(Vector3d value)
        {
            _Value = value;
        }

        public bool IsCanceled() => _Value == null;

        public bool IsValue() => _Value != null;

        public Vector3d Value() => _Value;
    }
}
