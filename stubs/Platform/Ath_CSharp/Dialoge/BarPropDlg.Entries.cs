// Stands in for the platform's dialog "Stabeigenschaften".
namespace Ath_CSharp.Dialoge
{
    public partial class BarPropDlg : DlgBase
    {
        public BarPropDlg() : base("Stabeigenschaften")
        {
        }
    }
}
