// Stands in for the platform's dialog "Ansicht".
namespace Ath_CSharp.Dialoge
{
    public partial class ElevationDlg : DlgBase
    {
        public ElevationDlg() : base("Ansicht")
        {
        }
    }
}
