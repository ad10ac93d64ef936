// Stands in for the platform's dialog "Tabellen Optionen".
namespace Ath_CSharp.Dialoge
{
    public partial class OptTableDlg : DlgBase
    {
        public OptTableDlg() : base("Tabellen Optionen")
        {
        }
    }
}
