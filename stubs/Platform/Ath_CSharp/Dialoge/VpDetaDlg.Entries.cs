// Stands in for the platform's dialog "Ansichtsfenster Detail".
namespace Ath_CSharp.Dialoge
{
    public partial class VpDetaDlg : DlgBase
    {
        public VpDetaDlg() : base("Ansichtsfenster Detail")
        {
        }
    }
}
