// Stands in for the platform's own hatch, layer and label dialogs: the user's edits are queued by the host console or a test.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class MfcDlg
    {
        /// <summary>
        /// The user's edits in the coming dialogs, in order: each is merged into the settings the dialog edits and the
        /// dialog answers 1; null or an empty queue cancels (0).
        /// </summary>
        public static readonly Queue<DataItem> Answers = new Queue<DataItem>();

        /// <summary>The hatch dialog: edits *ATH_OBJ_HATCH*.</summary>
        public static int Hatch(AthDlgEnv env)
        {
            return Edit(new object[] { "*ATH_OBJ_HATCH*" });
        }

        /// <summary>The layer dialog: edits *ATH_OBJ_LAY*.</summary>
        public static int Layer(AthDlgEnv env)
        {
            return Edit(new object[] { "*ATH_OBJ_LAY*" });
        }

        /// <summary>The label dialog: edits the label settings *ATH_OBJ_TXT*/GEN, starting from the object's label values.</summary>
        public static int Label(AthDlgEnv env, DataItem attData)
        {
            return Edit(new object[] { "*ATH_OBJ_TXT*", "GEN" });
        }

        private static int Edit(object[] key)
        {
            DataItem answer = Answers.Count > 0 ? Answers.Dequeue() : null;
            if (answer == null)
            {
                return 0;
            }
            DataItem settings = Main.cfgGet(key) ?? new DataItem();
            settings.mergeFrom(answer, MergeMode.kOverwriteValue);
            Main.cfgSet(key, settings);
            return 1;
        }
    }
}
