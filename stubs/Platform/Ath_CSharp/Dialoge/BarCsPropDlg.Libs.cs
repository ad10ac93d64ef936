// Stands in for the platform's bar cross-section property dialog: its answer (changed or not) comes from a queue.
using System.Collections.Generic;

namespace Ath_CSharp.Dialoge
{
    public partial class BarCsPropDlg
    {
        public static readonly Queue<bool> Answers = new Queue<bool>();

        /// <summary>Whether the user changed the properties; unchanged when no answer is queued.</summary>
        public static bool ath_bar_cs_prop()
        {
            return Answers.Count > 0 && Answers.Dequeue();
        }
    }
}
