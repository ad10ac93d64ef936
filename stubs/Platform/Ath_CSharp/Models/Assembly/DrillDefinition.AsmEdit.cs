// Stands in for the platform's drilling part.
using Ath_CSharp.Models.Assembly.Interfaces;

namespace Ath_CSharp.Models.Assembly
{
    public partial class DrillDefinition : ComponentDefinition, IPartDefinition
    {
        internal override string DefaultGenType => "DRILL";
    }
}
