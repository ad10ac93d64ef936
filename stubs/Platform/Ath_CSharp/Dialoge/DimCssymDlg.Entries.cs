// Stands in for the platform's dialog "Schnittsymbol".
namespace Ath_CSharp.Dialoge
{
    public partial class DimCssymDlg : DlgBase
    {
        public DimCssymDlg() : base("Schnittsymbol")
        {
        }
    }
}
