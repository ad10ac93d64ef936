// Stands in for the platform's interactive transformation request made from a policy: its own context, the block it places and the placement.
namespace Cpl_Net
{
    public partial class TransformationRequest
    {
        /// <summary>A request stepping through the policy's kinds of transformation in a context of its own.</summary>
        public TransformationRequest(TransformationTypePolicy policy)
            : this(new IsolatedInputContext(), policy.Order)
        {
        }

        /// <summary>The block being placed (may be null).</summary>
        public string BlockName { get; set; }

        /// <summary>The placement: the start given, then changed by each step.</summary>
        public Matrix3d Transformation
        {
            get { return _Context.Transformation; }
            set { _Context.Transformation = value; }
        }
    }
}
