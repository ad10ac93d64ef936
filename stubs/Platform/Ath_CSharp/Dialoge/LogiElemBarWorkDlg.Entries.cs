// Stands in for the platform's dialog "Element Stabbearbeitung".
namespace Ath_CSharp.Dialoge
{
    public partial class LogiElemBarWorkDlg : DlgBase
    {
        public LogiElemBarWorkDlg() : base("Element Stabbearbeitung")
        {
        }
    }
}
