// Stands in for the platform's dialog for a new item number; the number the user enters is queued by the host console or a test.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class ObjOrderNewDlg
    {
        /// <summary>The numbers the user enters in the coming dialogs; null or an empty queue cancels.</summary>
        public static readonly Queue<string> Answers = new Queue<string>();

        /// <summary>True with the entered number, which must differ from the object's current one (ORDER).</summary>
        public static bool ShowDialog(DataItem data, out string orderNr)
        {
            orderNr = Answers.Count > 0 ? Answers.Dequeue() : null;
            string current = null;
            data?.get("ORDER", ref current);
            return !string.IsNullOrEmpty(orderNr) && orderNr != current;
        }
    }
}
