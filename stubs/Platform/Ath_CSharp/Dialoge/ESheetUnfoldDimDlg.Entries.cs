// Stands in for the platform's dialog "Blechabwicklung Bemaßung".
namespace Ath_CSharp.Dialoge
{
    public partial class ESheetUnfoldDimDlg : DlgBase
    {
        public ESheetUnfoldDimDlg() : base("Blechabwicklung Bemaßung")
        {
        }
    }
}
