// Stands in for the platform's dialog "3D-Konstruktion".
namespace Ath_CSharp.Dialoge
{
    public partial class K3dConsDlg : DlgBase
    {
        public K3dConsDlg() : base("3D-Konstruktion")
        {
        }
    }
}
