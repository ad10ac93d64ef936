// Stands in for the platform's view of the project-audit dialog (code-only WPF).
namespace Ath_CSharp.Views
{
    public partial class BuildAuditView : System.Windows.Controls.UserControl
    {
    }
}
