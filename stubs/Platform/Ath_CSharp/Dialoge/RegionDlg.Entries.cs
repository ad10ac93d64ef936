// Stands in for the platform's dialog "Region".
namespace Ath_CSharp.Dialoge
{
    public partial class RegionDlg : DlgBase
    {
        public RegionDlg() : base("Region")
        {
        }
    }
}
