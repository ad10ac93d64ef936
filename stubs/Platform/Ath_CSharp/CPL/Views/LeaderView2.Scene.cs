// Stands in for the platform's view of the leader dialog (code-only WPF).
namespace Ath_CSharp.CPL.Views
{
    public partial class LeaderView2 : System.Windows.Controls.UserControl
    {
    }
}
