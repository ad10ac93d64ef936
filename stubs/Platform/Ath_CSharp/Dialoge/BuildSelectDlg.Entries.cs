// Stands in for the platform's build selection dialog.
namespace Ath_CSharp.Dialoge
{
    public partial class BuildSelectDlg : DlgBase
    {
        /// <summary>The selection mode; "production" offers the builds for production output.</summary>
        public string _mode = "";

        public BuildSelectDlg() : base("Bauwerk wählen")
        {
        }
    }
}
