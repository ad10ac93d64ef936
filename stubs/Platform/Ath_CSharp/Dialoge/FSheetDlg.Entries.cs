// Stands in for the platform's dialog "Formblech".
namespace Ath_CSharp.Dialoge
{
    public partial class FSheetDlg : DlgBase
    {
        public FSheetDlg() : base("Formblech")
        {
        }
    }
}
