// Stands in for the platform's dialog "Paneelübersicht".
namespace Ath_CSharp.Dialoge
{
    public partial class PanelOverviewDlg : DlgBase
    {
        public PanelOverviewDlg() : base("Paneelübersicht")
        {
        }
    }
}
