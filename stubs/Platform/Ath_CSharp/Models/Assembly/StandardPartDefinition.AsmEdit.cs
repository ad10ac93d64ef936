// Stands in for the platform's standard part (a norm piece).
using Ath_CSharp.Models.Assembly.Interfaces;

namespace Ath_CSharp.Models.Assembly
{
    public partial class StandardPartDefinition : ComponentDefinition, IPartDefinition
    {
        internal override string DefaultGenType => "DIN";
    }
}
