// Stands in for the platform's dialog "Bohrung".
namespace Ath_CSharp.Dialoge
{
    public partial class HoleDlg : DlgBase
    {
        public HoleDlg() : base("Bohrung")
        {
        }
    }
}
