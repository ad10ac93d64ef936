// Stands in for the platform's dialog "SAT-Export Stäbe".
namespace Ath_CSharp.Dialoge
{
    public partial class BarSatExportDlg : DlgBase
    {
        public BarSatExportDlg() : base("SAT-Export Stäbe")
        {
        }
    }
}
