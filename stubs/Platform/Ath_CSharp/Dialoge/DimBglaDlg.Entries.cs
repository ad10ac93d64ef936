// Stands in for the platform's dialog "Bemaßung Bügellasche".
namespace Ath_CSharp.Dialoge
{
    public partial class DimBglaDlg : DlgBase
    {
        public DimBglaDlg() : base("Bemaßung Bügellasche")
        {
        }
    }
}
