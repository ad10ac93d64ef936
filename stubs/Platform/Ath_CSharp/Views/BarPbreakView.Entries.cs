// Stands in for the platform's view "Stab Planbruch" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class BarPbreakView : DialogView
    {
        public BarPbreakView() : base("Stab Planbruch")
        {
        }
    }
}
