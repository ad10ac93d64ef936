// Stands in for the platform's dialog "Schweißnaht".
namespace Ath_CSharp.Dialoge
{
    public partial class WeldDlg : DlgBase
    {
        public WeldDlg() : base("Schweißnaht")
        {
        }
    }
}
