// Stands in for the platform's view "Pfade" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class AthPathsView : DialogView
    {
        public AthPathsView() : base("Pfade")
        {
        }
    }
}
