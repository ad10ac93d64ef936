// Stands in for the platform's bar parameter dialog opened with the last parameters used ("*BAR_PARM*/PARM").
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BarParmDlg
    {
        /// <summary>Whether there are last parameters for the definition to start from; false when none were used yet.</summary>
        public static bool ath_bar_parm_default(Ename definition)
        {
            return !Ename.isNullOrEmpty(definition) && Cpl_Net.Main.cfgGet(new[] { "*BAR_PARM*", "PARM" }) != null;
        }
    }
}
