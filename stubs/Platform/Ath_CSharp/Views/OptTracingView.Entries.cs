// Stands in for the platform's view "Protokoll Optionen" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class OptTracingView : DialogView
    {
        public OptTracingView() : base("Protokoll Optionen")
        {
        }
    }
}
