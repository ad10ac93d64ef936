// Stands in for the platform's bar cross-section dialog: it hands the bar editing to the command it was given.
using System.Windows.Forms;
using Ath_CSharp.VMs.Interfaces;

namespace Ath_CSharp.Dialoge
{
    public partial class BarCsEditDlg : DialogForm
    {
        private readonly IBarEditCmd _BarEditCmd;

        public BarCsEditDlg(IBarEditCmd barEditCmd)
            : base("Stabquerschnitt")
        {
            _BarEditCmd = barEditCmd;
            var edit = new Button { Text = "Bearbeiten", AutoSize = true };
            var objects = new Button { Text = "Objekte wählen", AutoSize = true };
            edit.Click += (s, e) => EditBar();
            objects.Click += (s, e) => SelectObjects();
            Body.Controls.Add(edit);
            Body.Controls.Add(objects);
        }

        /// <summary>Edits the bar definition with this dialog as owner; an accepted edit counts as OK.</summary>
        public void EditBar()
        {
            if (_BarEditCmd.Edit(Handle))
            {
                m_ret = 1;
            }
        }

        /// <summary>Adds drawing objects to the bar definition.</summary>
        public void SelectObjects()
        {
            _BarEditCmd.BarEditObjects("~_BAR_EDIT_STD");
        }
    }
}
