// Stands in for the platform's LISP dialogs: the assembly parameter dialog, recorded.
using System;
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspDlg
    {
        /// <summary>The assemblies whose parameter dialog was opened, in order.</summary>
        public static readonly List<Ename> BgrParmCalls = new List<Ename>();

        public static bool BgrParm(Ename assembly, IntPtr owner)
        {
            BgrParmCalls.Add(assembly);
            return !Ename.isNullOrEmpty(assembly);
        }
    }
}
