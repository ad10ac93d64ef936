// Stands in for the platform's item number dialog: the user's entries are queued.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class ObjOrderNewDlg
    {
        /// <summary>The item numbers the user enters, in order; null (or none left) cancels.</summary>
        public static readonly Queue<string> Answers = new Queue<string>();

        /// <summary>Asks for the item number of the object data; false when cancelled.</summary>
        public static bool ShowDialog(DataItem data, out string itemNumber)
        {
            itemNumber = Answers.Count > 0 ? Answers.Dequeue() : null;
            return itemNumber != null;
        }
    }
}
