// Stands in for the platform's dialog "Objekt Import Ansicht", opened over a parent window.
namespace Ath_CSharp.Dialoge
{
    public partial class LogiObjImportDlg_Elevation : DlgBase
    {
        public LogiObjImportDlg_Elevation(long hWndParent) : base("Objekt Import Ansicht", hWndParent)
        {
        }
    }
}
