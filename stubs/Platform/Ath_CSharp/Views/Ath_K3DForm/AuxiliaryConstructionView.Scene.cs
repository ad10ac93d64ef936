// Stands in for the platform's view of the auxiliary-constructions dialog (code-only WPF).
namespace Ath_CSharp.Views.Ath_K3DForm
{
    public partial class AuxiliaryConstructionView : System.Windows.Controls.UserControl
    {
    }
}
