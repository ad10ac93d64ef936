// Stands in for the platform's view "Dichtband" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class SealtapeView : DialogView
    {
        public SealtapeView() : base("Dichtband")
        {
        }
    }
}
