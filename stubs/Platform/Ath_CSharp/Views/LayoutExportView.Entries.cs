// Stands in for the platform's view "Layout Export" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class LayoutExportView : DialogView
    {
        public LayoutExportView() : base("Layout Export")
        {
        }
    }
}
