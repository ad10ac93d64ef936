// Stands in for the platform's gasket representation view (WPF).
using System.Windows.Controls;

namespace Ath_CSharp.Views.RepresentationParams
{
    public partial class GasketRepresentationParamsView : UserControl
    {
    }
}
