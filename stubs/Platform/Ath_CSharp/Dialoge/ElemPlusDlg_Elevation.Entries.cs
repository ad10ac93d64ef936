// Stands in for the platform's dialog "Element+ Ansicht".
namespace Ath_CSharp.Dialoge
{
    public partial class ElemPlusDlg_Elevation : DlgBase
    {
        public ElemPlusDlg_Elevation() : base("Element+ Ansicht")
        {
        }
    }
}
