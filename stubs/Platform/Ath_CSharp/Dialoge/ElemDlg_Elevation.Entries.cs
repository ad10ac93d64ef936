// Stands in for the platform's dialog "Element Ansicht".
namespace Ath_CSharp.Dialoge
{
    public partial class ElemDlg_Elevation : DlgBase
    {
        public ElemDlg_Elevation() : base("Element Ansicht")
        {
        }
    }
}
