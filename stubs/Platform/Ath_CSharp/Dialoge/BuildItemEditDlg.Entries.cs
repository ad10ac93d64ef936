// Stands in for the platform's dialog "Bauteil bearbeiten".
namespace Ath_CSharp.Dialoge
{
    public partial class BuildItemEditDlg : DlgBase
    {
        public BuildItemEditDlg() : base("Bauteil bearbeiten")
        {
        }
    }
}
