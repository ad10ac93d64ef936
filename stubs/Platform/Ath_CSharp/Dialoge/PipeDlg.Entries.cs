// Stands in for the platform's dialog "Rohr".
namespace Ath_CSharp.Dialoge
{
    public partial class PipeDlg : DlgBase
    {
        public PipeDlg() : base("Rohr")
        {
        }
    }
}
