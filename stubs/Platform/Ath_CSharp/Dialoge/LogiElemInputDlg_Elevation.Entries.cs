// Stands in for the platform's dialog "Element Eingabe Ansicht".
namespace Ath_CSharp.Dialoge
{
    public partial class LogiElemInputDlg_Elevation : DlgBase
    {
        public LogiElemInputDlg_Elevation() : base("Element Eingabe Ansicht")
        {
        }
    }
}
