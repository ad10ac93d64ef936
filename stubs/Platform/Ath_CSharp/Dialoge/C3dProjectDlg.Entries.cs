// Stands in for the platform's dialog "3D-Projekt".
namespace Ath_CSharp.Dialoge
{
    public partial class C3dProjectDlg : DlgBase
    {
        public C3dProjectDlg() : base("3D-Projekt")
        {
        }
    }
}
