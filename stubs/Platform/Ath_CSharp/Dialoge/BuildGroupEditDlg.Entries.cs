// Stands in for the platform's dialog "Baugruppe bearbeiten".
namespace Ath_CSharp.Dialoge
{
    public partial class BuildGroupEditDlg : DlgBase
    {
        public BuildGroupEditDlg() : base("Baugruppe bearbeiten")
        {
        }
    }
}
