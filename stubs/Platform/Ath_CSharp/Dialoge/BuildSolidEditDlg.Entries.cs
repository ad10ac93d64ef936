// Stands in for the platform's dialog "Volumenkörper bearbeiten".
namespace Ath_CSharp.Dialoge
{
    public partial class BuildSolidEditDlg : DlgBase
    {
        public BuildSolidEditDlg() : base("Volumenkörper bearbeiten")
        {
        }
    }
}
