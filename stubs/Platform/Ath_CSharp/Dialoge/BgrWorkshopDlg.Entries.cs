// Stands in for the platform's dialog "Baugruppe Werkstatt".
namespace Ath_CSharp.Dialoge
{
    public partial class BgrWorkshopDlg : DlgBase
    {
        public BgrWorkshopDlg() : base("Baugruppe Werkstatt")
        {
        }
    }
}
