// Stands in for the platform's bar cross-section dialog, which hands the editing back to the bar edit command.
using System.Windows.Forms;
using Ath_CSharp.VMs.Interfaces;

namespace Ath_CSharp.Dialoge
{
    public partial class BarCsEditDlg : DlgBase
    {
        private readonly IBarEditCmd _BarEditCmd;

        public BarCsEditDlg(IBarEditCmd barEditCmd) : base("Stabquerschnitt bearbeiten")
        {
            _BarEditCmd = barEditCmd;
            var edit = new Button { Text = "Stab...", Location = new System.Drawing.Point(40, 50), Size = new System.Drawing.Size(80, 24) };
            var objects = new Button { Text = "Objekte...", Location = new System.Drawing.Point(140, 50), Size = new System.Drawing.Size(80, 24) };
            edit.Click += (s, e) => _BarEditCmd?.Edit(Handle);
            objects.Click += (s, e) => _BarEditCmd?.BarEditObjects(m_helpTopic);
            ClientSize = new System.Drawing.Size(260, 90);
            Controls.Add(edit);
            Controls.Add(objects);
        }
    }
}
