// Stands in for the platform's dialog "Projekt Import".
namespace Ath_CSharp.Dialoge
{
    public partial class Logi2ProjectImportDlg : DlgBase
    {
        public Logi2ProjectImportDlg() : base("Projekt Import")
        {
        }
    }
}
