// Stands in for the platform's stepwise interactive transformation: one kind of change per step, in the policy's order.

namespace Cpl_Net
{
    public partial class TransformationRequest
    {
        public TransformationRequest(TransformationTypePolicy policy)
            : this(new IsolatedInputContext(), policy.Order)
        {
        }

        /// <summary>The block being placed (may be null).</summary>
        public string BlockName { get; set; }

        /// <summary>The placement, changed by each step.</summary>
        public Matrix3d Transformation
        {
            get { return _Context.Transformation; }
            set { _Context.Transformation = value; }
        }
    }
}
