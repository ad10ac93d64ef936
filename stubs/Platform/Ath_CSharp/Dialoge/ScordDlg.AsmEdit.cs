// Stands in for the platform's screwed joint dialog (Windows Forms): it edits the SCORD edit object; the user's answer is queued.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ath_CSharp.Dialoge
{
    public partial class ScordDlg : Form
    {
        /// <summary>How the user closes the coming dialogs, in order; none left cancels.</summary>
        public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();

        public ScordDlg()
        {
            Text = "Verschraubung";
        }

        public new DialogResult ShowDialog()
        {
            DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Cancel;
            return DialogResult;
        }
    }
}
