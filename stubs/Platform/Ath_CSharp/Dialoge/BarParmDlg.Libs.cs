// Stands in for the platform's bar parameter dialog with the definition's defaults: it takes them into "*BAR_PARM*/PARM".
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BarParmDlg
    {
        /// <summary>Takes the definition's PARM as the bar parameters; false when the definition has none.</summary>
        public static bool ath_bar_parm_default(Ename definition)
        {
            DataItem parm;
            using (DtaFilePointer fp = DtaFilePointer.open(DtaType.BarDef, DtaFilePointer.kRead, definition))
            {
                parm = fp.get("PARM");
            }
            if (parm == null)
            {
                return false;
            }
            Cpl_Net.Main.cfgSet(new[] { "*BAR_PARM*", "PARM" }, parm);
            return true;
        }
    }
}
