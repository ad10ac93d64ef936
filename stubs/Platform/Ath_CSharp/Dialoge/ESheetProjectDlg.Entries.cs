// Stands in for the platform's dialog "Blechabwicklung Projekt".
namespace Ath_CSharp.Dialoge
{
    public partial class ESheetProjectDlg : DlgBase
    {
        public ESheetProjectDlg() : base("Blechabwicklung Projekt")
        {
        }
    }
}
