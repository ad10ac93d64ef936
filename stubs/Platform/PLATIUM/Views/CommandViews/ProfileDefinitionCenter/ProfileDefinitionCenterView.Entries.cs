// Stands in for the platform's profile definition centre view (WPF, code only).
namespace PLATIUM.Views.CommandViews.ProfileDefinitionCenter
{
    public partial class ProfileDefinitionCenterView : Ath_CSharp.Views.DialogView
    {
        public ProfileDefinitionCenterView() : base("Profildefinitionen")
        {
        }
    }
}
