// Stands in for the platform's dialog "Formblech bearbeiten".
namespace Ath_CSharp.Dialoge
{
    public partial class FplateEditDlg : DlgBase
    {
        public FplateEditDlg() : base("Formblech bearbeiten")
        {
        }
    }
}
