// Stands in for the platform's dialog "Tabellengenerator".
namespace Ath_CSharp.Dialoge
{
    public partial class TableTabgenDlg : DlgBase
    {
        public TableTabgenDlg() : base("Tabellengenerator")
        {
        }
    }
}
