// Stands in for the platform's membrane parameter view (WPF).
using System.Windows.Controls;

namespace PLATIUM.Views.ObjectParamsViews
{
    public partial class MembraneParamsView : UserControl
    {
    }
}
