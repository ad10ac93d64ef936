// Stands in for the platform's object library dialog for one object of the drawing.
namespace Ath_CSharp.Dialoge
{
    public partial class ObjLibTopDlg : DlgBase
    {
        /// <summary>The drawing object the dialog shows; null for none.</summary>
        public Cpl_Net.Ename obj;

        public ObjLibTopDlg() : base("Objektbibliothek Objekt")
        {
        }
    }
}
