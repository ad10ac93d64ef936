// Stands in for the platform's view "Verbundblech" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class CSheetView : DialogView
    {
        public CSheetView() : base("Verbundblech")
        {
        }
    }
}
