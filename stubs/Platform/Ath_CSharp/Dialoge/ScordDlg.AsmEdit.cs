// Stands in for the platform's screwed joint dialog (Windows Forms): it edits the SCORD edit object; the user's entries are queued.
using System.Collections.Generic;
using System.Windows.Forms;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class ScordDlg : Form
    {
        /// <summary>The user's entries in the coming dialogs, in order: merged into the SCORD edit object (OK); null (or none left) cancels.</summary>
        public static readonly Queue<DataItem> Answers = new Queue<DataItem>();

        public ScordDlg()
        {
            Text = "Verschraubung";
        }

        public new DialogResult ShowDialog()
        {
            DataItem entries = Answers.Count > 0 ? Answers.Dequeue() : null;
            Ename edit = new Ename();
            if (entries == null || !Cpl_Net.Main.editObj(ref edit, "SCORD"))
            {
                DialogResult = DialogResult.Cancel;
                return DialogResult;
            }
            DataItem data = ObjectStore.Data(edit);
            data.mergeFrom(entries, MergeMode.kOverwriteValue);
            data.set(new DataKey("", "TYPE"), "SCORD");
            DialogResult = DialogResult.OK;
            return DialogResult;
        }
    }
}
