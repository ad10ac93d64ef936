// Stands in for the platform's dialog "Beschriftung Einstellungen".
namespace Ath_CSharp.Dialoge
{
    public partial class LdrAnnoSetDlg : DlgBase
    {
        public LdrAnnoSetDlg() : base("Beschriftung Einstellungen")
        {
        }
    }
}
