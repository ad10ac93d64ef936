// Stands in for the platform's spacer parameter view (WPF).
using System.Windows.Controls;

namespace PLATIUM.Views.ObjectParamsViews
{
    public partial class SpacerParamsView : UserControl
    {
    }
}
