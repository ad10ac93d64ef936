// Stands in for the platform's view "Kennzeichnung" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class TaggingView : DialogView
    {
        public TaggingView() : base("Kennzeichnung")
        {
        }
    }
}
