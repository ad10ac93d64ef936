// Stands in for the platform's build selection dialog.
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BuildSelectDlg : DlgBase
    {
        /// <summary>The selection mode; "production" offers the builds for production output.</summary>
        public string _mode = "";

        public BuildSelectDlg() : base("Bauwerk wählen")
        {
        }

        /// <summary>On OK the chosen build's record is stored in *BUILD* OBJ, where its callers read it.</summary>
        protected override void OnResult(int result)
        {
            Ename build = SelectedRecord();
            if (result == 1 && !Ename.isNullOrEmpty(build))
            {
                Cpl_Net.Main.cfgSet(new object[] { "*BUILD*", "OBJ" }, build);
            }
        }
    }
}
