// Stands in for the platform's dialog "Schweißnaht Querschnitt".
namespace Ath_CSharp.Dialoge
{
    public partial class WeldCsDlg : DlgBase
    {
        public WeldCsDlg() : base("Schweißnaht Querschnitt")
        {
        }
    }
}
