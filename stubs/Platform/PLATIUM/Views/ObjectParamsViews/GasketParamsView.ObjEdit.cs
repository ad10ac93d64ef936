// Stands in for the platform's gasket parameter view (WPF).
using System.Windows.Controls;

namespace PLATIUM.Views.ObjectParamsViews
{
    public partial class GasketParamsView : UserControl
    {
    }
}
