// Stands in for the platform's dialog "Raster".
namespace Ath_CSharp.Dialoge
{
    public partial class GridDlgNew : DlgBase
    {
        public GridDlgNew() : base("Raster")
        {
        }
    }
}
