// Stands in for the platform's dialog binding a workshop attribute of the bars.
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BarWorkshopAttDlg : DlgBase
    {
        private readonly string _Item;
        private readonly bool _All;

        public BarWorkshopAttDlg(string item, bool all) : base("Werkstatt Attribut " + item)
        {
            _Item = item;
            _All = all;
        }

        /// <summary>On OK the attribute's binding is stored: for all bars or for the selected ones.</summary>
        protected override void OnResult(int result)
        {
            if (result == 1)
            {
                Cpl_Net.Main.cfgSet(new object[] { "*BAR_WORKSHOP*", "ATT_BINDS", _Item }, _All ? "ALL" : "SELECTED");
            }
        }

        /// <summary>Binds the workshop attribute (e.g. CAPTION) for all bars or the selected ones, after the user's OK.</summary>
        public static void ath_bar_workshop_att_binds(string item, bool all)
        {
            using (var dlg = new BarWorkshopAttDlg(item, all))
            {
                dlg.ShowDialog();
            }
        }
    }
}
