// Stands in for the platform's dialog "Objektbibliothek".
namespace Ath_CSharp.Dialoge
{
    public partial class ObjLibDlg : DlgBase
    {
        public ObjLibDlg() : base("Objektbibliothek")
        {
        }
    }
}
