// Stands in for the platform's seal parameter view (WPF).
using System.Windows.Controls;

namespace PLATIUM.Views.ObjectParamsViews
{
    public partial class SealParamsView : UserControl
    {
    }
}
