// Stands in for the platform's dialog "Logik Element Ansicht".
namespace Ath_CSharp.Dialoge
{
    public partial class LogiElemDlg_Elevation : DlgBase
    {
        public LogiElemDlg_Elevation() : base("Logik Element Ansicht")
        {
        }
    }
}
