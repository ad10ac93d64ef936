// Stands in for the platform's profile dialogs' views (code-only WPF controls).
namespace PLATIUM.Views.CommandViews.ParametricProfiles
{
    public partial class ParametricProfileView : System.Windows.Controls.UserControl
    {
    }
}

namespace PLATIUM.Views.CommandViews.NormProfileView
{
    public partial class CreateNormBarView : System.Windows.Controls.UserControl
    {
    }
}
