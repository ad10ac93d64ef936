// Stands in for the platform's build selection dialog: it lists the drawing's building projects, the first one selected.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BuildSelectDlg
    {
        /// <summary>The drawing's building projects by name, as the dialog lists them.</summary>
        public List<string> Projects { get; } = new List<string>(Cpl_Net.Main.dictDir("BUILD_PROJECT"));

        /// <summary>The project selected in the list.</summary>
        public int SelectedIndex { get; set; }

        /// <summary>Shows the dialog; the record of the selected project, or an empty name when the user cancels or there is none.</summary>
        public static Ename SelectNode(bool production)
        {
            using (var dlg = new BuildSelectDlg())
            {
                dlg._mode = production ? "production" : "";
                dlg.ShowDialog();
                return dlg.m_ret == 1 ? dlg.SelectedRecord() : new Ename();
            }
        }

        /// <summary>The record of the selected project, or an empty name when there is none.</summary>
        private Ename SelectedRecord()
        {
            Ename id = new Ename();
            if (SelectedIndex >= Projects.Count || !Cpl_Net.Main.dictXRec(ref id, new[] { "BUILD_PROJECT", Projects[SelectedIndex] }, false))
            {
                return new Ename();
            }
            return id;
        }
    }
}
