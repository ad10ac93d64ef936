// Stands in for the platform's Windows Forms dialogs: one form with OK and Cancel that set the return value (1, 0).
using System.Windows.Forms;

namespace Ath_CSharp.Dialoge
{
    public partial class DialogForm : Form
    {
        /// <summary>1 after OK, 0 after Cancel or closing.</summary>
        public int m_ret;

        public DialogForm(string title)
        {
            Text = title;
            Width = 360;
            Height = 200;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            cancel.Click += (s, e) => m_ret = 0;
            ok.Click += (s, e) => m_ret = 1;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(Body);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Where a dialog puts its own controls.</summary>
        protected FlowLayoutPanel Body { get; }
    }
}
