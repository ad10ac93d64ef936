// Stands in for the platform's load case dialog of the statics.
namespace Ath_CSharp.Dialoge
{
    public partial class LoadcaseStaticDlg : DlgBase
    {
        /// <summary>The drawing object whose load case is edited; null for a new one.</summary>
        public Cpl_Net.Ename obj;

        public LoadcaseStaticDlg() : base("Lastfall Statik")
        {
        }
    }
}
