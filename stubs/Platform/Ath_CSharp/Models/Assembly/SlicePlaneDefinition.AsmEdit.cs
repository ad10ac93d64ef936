// Stands in for the platform's slice plane of an assembly (its placement is the plane: Z is the normal).
using Ath_CSharp.Models.Assembly.Interfaces;
using NetBase.Model.General;

namespace Ath_CSharp.Models.Assembly
{
    public partial class SlicePlaneDefinition : ComponentDefinition, IPartDefinition
    {
        internal override string DefaultGenType => "SLICE";

        public CutClass CutClass
        {
            get
            {
                string cut = null;
                return GenData.get("CUT", ref cut) ? new CutClass(cut) : CutClass.Basic;
            }
            set { GenData.set("CUT", value?.Name); }
        }
    }
}
