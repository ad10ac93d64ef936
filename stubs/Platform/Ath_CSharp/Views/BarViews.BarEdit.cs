// Stands in for the platform's views of the bar definition editor and the bar raster editor (code-only WPF controls).
namespace Ath_CSharp.Views.BarDefEditor
{
    public partial class BarDefEditorView : System.Windows.Controls.UserControl
    {
    }
}

namespace Ath_CSharp.Views.BarBgr
{
    public partial class BarBgrView : System.Windows.Controls.UserControl
    {
    }
}
