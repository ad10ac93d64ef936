// Stands in for the platform's screwed joint part.
using Ath_CSharp.Models.Assembly.Interfaces;

namespace Ath_CSharp.Models.Assembly
{
    public partial class ScrewedJointDefinition : ComponentDefinition, IPartDefinition
    {
        internal override string DefaultGenType => "SCORD";
    }
}
