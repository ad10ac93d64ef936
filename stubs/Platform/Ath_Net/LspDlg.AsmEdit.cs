// Stands in for the platform's library picking dialog: the definitions the user picks are queued.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspDlg
    {
        /// <summary>The user's picks in the library dialog, in order; null (or none left) cancels.</summary>
        public static readonly Queue<Ename> SelectAnswers = new Queue<Ename>();

        /// <summary>Picks a library definition of the type; null when cancelled.</summary>
        public static Ename ObjSelect(string type, Ename preselection, long ownerWindow)
        {
            return SelectAnswers.Count > 0 ? SelectAnswers.Dequeue() : null;
        }
    }
}
