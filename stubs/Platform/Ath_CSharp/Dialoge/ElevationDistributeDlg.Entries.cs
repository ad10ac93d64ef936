// Stands in for the platform's dialog "Ansicht verteilen".
namespace Ath_CSharp.Dialoge
{
    public partial class ElevationDistributeDlg : DlgBase
    {
        public ElevationDistributeDlg() : base("Ansicht verteilen")
        {
        }
    }
}
