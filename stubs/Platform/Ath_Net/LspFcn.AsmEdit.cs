// Stands in for the platform's object property dialog (answers queued) and its command trace.
using System;
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspFcn
    {
        /// <summary>The user's entries in the property dialog, in order: merged over the data; null (or none left) cancels.</summary>
        public static readonly Queue<DataItem> ObjEditAnswers = new Queue<DataItem>();

        /// <summary>The commands traced, in order.</summary>
        public static readonly List<string> TracedCommands = new List<string>();

        /// <summary>Edits object data in the property dialog; null when cancelled.</summary>
        public static DataItem athObjEdit(DataItem data, int mode, IntPtr ownerWindow)
        {
            DataItem answer = ObjEditAnswers.Count > 0 ? ObjEditAnswers.Dequeue() : null;
            if (answer == null || data == null)
            {
                return null;
            }
            DataItem result = data.Clone();
            result.mergeFrom(answer, MergeMode.kOverwriteValue);
            return result;
        }

        public static void commandTracing(string command)
        {
            TracedCommands.Add(command);
        }
    }
}
