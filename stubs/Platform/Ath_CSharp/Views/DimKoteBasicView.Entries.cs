// Stands in for the platform's view "Koten Grundeinstellungen" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class DimKoteBasicView : DialogView
    {
        public DimKoteBasicView() : base("Koten Grundeinstellungen")
        {
        }
    }
}
