// Stands in for the platform's command trace.
using System.Collections.Generic;

namespace Ath_Net
{
    public static partial class LspFcn
    {
        /// <summary>The commands traced, in order.</summary>
        public static readonly List<string> TracedCommands = new List<string>();

        public static void commandTracing(string command)
        {
            lock (TracedCommands)
            {
                TracedCommands.Add(command);
            }
        }
    }
}
