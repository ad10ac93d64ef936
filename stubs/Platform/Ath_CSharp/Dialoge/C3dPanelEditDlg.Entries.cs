// Stands in for the platform's dialog "3D-Paneel bearbeiten".
namespace Ath_CSharp.Dialoge
{
    public partial class C3dPanelEditDlg : DlgBase
    {
        public C3dPanelEditDlg() : base("3D-Paneel bearbeiten")
        {
        }
    }
}
