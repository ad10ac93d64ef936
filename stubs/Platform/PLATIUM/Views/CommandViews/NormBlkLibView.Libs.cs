// Stands in for the platform's view of the standard block library (WPF); its view model does the work.
namespace PLATIUM.Views.CommandViews
{
    public partial class NormBlkLibView : System.Windows.Controls.UserControl
    {
    }
}
