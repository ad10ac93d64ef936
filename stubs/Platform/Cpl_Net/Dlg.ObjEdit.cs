// Stands in for the platform's help lookup and material tree dialog; the user's choice is queued by the host console or a test.
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public static partial class Dlg
    {
        /// <summary>The materials the user picks in the coming material dialogs; an empty queue cancels.</summary>
        public static readonly Queue<string> MaterialAnswers = new Queue<string>();

        /// <summary>The help file of a topic: the configured help folder (*HELP*/PATH) with the topic's file.</summary>
        public static bool helpFind(string topic, ref string path)
        {
            string folder = null;
            if (!Main.cfgGet(new object[] { "*HELP*", "PATH" }, ref folder))
            {
                return false;
            }
            path = System.IO.Path.Combine(folder, topic.TrimStart('~') + ".chm");
            return true;
        }

        /// <summary>The material dialog: 1 with the chosen material, which must be in the table (*MAT*) or the filter; else 0.</summary>
        public static int MatTree(DlgEnvMatTree env, ref string material)
        {
            if (MaterialAnswers.Count == 0)
            {
                return 0;
            }
            string answer = MaterialAnswers.Dequeue();
            bool known = answer != null && (Main.cfgGet(new object[] { "*MAT*", answer }) != null || (env.filter ?? new string[0]).Contains(answer));
            if (!known)
            {
                return 0;
            }
            material = answer;
            return 1;
        }
    }
}
