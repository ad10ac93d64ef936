// Stands in for the platform's insulation parameter view (WPF).
using System.Windows.Controls;

namespace PLATIUM.Views.ObjectParamsViews
{
    public partial class InsulationParamsView : UserControl
    {
    }
}
