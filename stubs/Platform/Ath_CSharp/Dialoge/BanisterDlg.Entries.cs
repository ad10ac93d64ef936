// Stands in for the platform's banister dialog and the banister's attributes it edits.
namespace Ath_CSharp.Dialoge
{
    public partial class BanisterDlg : DlgBase
    {
        /// <summary>The banister's attributes (object type BANISTER).</summary>
        public Cpl_Net.AttributeMgr _banisterData = new Cpl_Net.AttributeMgr("BANISTER");

        public BanisterDlg() : base("Geländer")
        {
        }
    }
}
