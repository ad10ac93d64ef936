// Stands in for the platform's dialog "Blockbeschriftung".
namespace Ath_CSharp.Dialoge
{
    public partial class DimBlkLabelDlg : DlgBase
    {
        public DimBlkLabelDlg() : base("Blockbeschriftung")
        {
        }
    }
}
