// Stands in for the platform's cut class editor view (WPF, code only).
namespace Ath_CSharp.CPL.Views
{
    public partial class CutClassEditorView : Ath_CSharp.Views.DialogView
    {
        public CutClassEditorView() : base("Schnittklassen")
        {
        }
    }
}
