// Stands in for the platform's insulation representation view (WPF).
using System.Windows.Controls;

namespace Ath_CSharp.Views.RepresentationParams
{
    public partial class InsulationRepresentationParamsView : UserControl
    {
    }
}
