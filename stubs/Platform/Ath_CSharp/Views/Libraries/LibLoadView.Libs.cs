// Stands in for the platform's library dialog view (WPF); its view model does the work.
namespace Ath_CSharp.Views.Libraries
{
    public partial class LibLoadView : System.Windows.Controls.UserControl
    {
    }
}
