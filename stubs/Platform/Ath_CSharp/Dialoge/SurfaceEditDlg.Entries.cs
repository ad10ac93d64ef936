// Stands in for the platform's dialog "Fläche bearbeiten".
namespace Ath_CSharp.Dialoge
{
    public partial class SurfaceEditDlg : DlgBase
    {
        public SurfaceEditDlg() : base("Fläche bearbeiten")
        {
        }
    }
}
