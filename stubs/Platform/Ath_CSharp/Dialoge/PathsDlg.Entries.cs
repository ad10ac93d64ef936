// Stands in for the platform's dialog "Pfade".
namespace Ath_CSharp.Dialoge
{
    public partial class PathsDlg : DlgBase
    {
        public PathsDlg() : base("Pfade")
        {
        }
    }
}
