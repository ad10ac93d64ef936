// Stands in for the platform's dialog "Positionsbemaßung".
namespace Ath_CSharp.Dialoge
{
    public partial class DimPosDlg : DlgBase
    {
        public DimPosDlg() : base("Positionsbemaßung")
        {
        }
    }
}
