// Stands in for the platform's Windows Forms dialogs: the form with OK and Cancel that they share.
using System;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;

namespace Ath_CSharp.Dialoge
{
    /// <summary>
    /// A modal form with OK (m_ret 1) and Cancel (m_ret 0). The user's answer is the next one queued in
    /// <see cref="Editor.Answers"/> (a number, or a prompt status: OK is 1, any other status 0); when none is
    /// queued the dialog is cancelled, as an unanswered prompt is.
    /// </summary>
    public partial class DlgBase : Form
    {
        /// <summary>The dialog's result: 1 OK, 0 Cancel, other values for the dialog's own buttons.</summary>
        public int m_ret;

        /// <summary>The help topic the dialog's help button opens.</summary>
        public string m_helpTopic;

        private readonly Button _OkButton;
        private readonly Button _CancelButton;
        /// <summary>The window the dialog was opened over (0: none).</summary>
        private readonly long _HWndParent;

        public DlgBase() : this(null, 0)
        {
        }

        protected DlgBase(string title) : this(title, 0)
        {
        }

        protected DlgBase(string title, long hWndParent)
        {
            _HWndParent = hWndParent;
            Text = title ?? GetType().Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(260, 60);
            _OkButton = new Button { Text = "OK", Location = new System.Drawing.Point(40, 18), Size = new System.Drawing.Size(80, 24) };
            _CancelButton = new Button { Text = "Abbrechen", Location = new System.Drawing.Point(140, 18), Size = new System.Drawing.Size(80, 24) };
            _OkButton.Click += (s, e) => Finish(1);
            _CancelButton.Click += (s, e) => Finish(0);
            Controls.Add(_OkButton);
            Controls.Add(_CancelButton);
            AcceptButton = _OkButton;
            CancelButton = _CancelButton;
        }

        /// <summary>Called when the dialog ends with the given result, before it closes.</summary>
        protected virtual void OnResult(int result)
        {
        }

        private void Finish(int result)
        {
            m_ret = result;
            OnResult(result);
            DialogResult = result == 1 ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BeginInvoke(new Action(Answer));
        }

        /// <summary>Ends the dialog with the user's queued answer.</summary>
        private void Answer()
        {
            object answer = Editor.Answers.Count > 0 ? Editor.Answers.Dequeue() : PromptStatus.Cancel;
            int result;
            if (answer is PromptStatus status)
            {
                result = status == PromptStatus.OK ? 1 : 0;
            }
            else if (!int.TryParse(Convert.ToString(answer, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                result = 0;
            }
            if (result == 1)
            {
                _OkButton.PerformClick();
            }
            else if (result == 0)
            {
                _CancelButton.PerformClick();
            }
            else
            {
                Finish(result);
            }
        }
    }
}
