// Stands in for the platform's exception log: a list the tests can read.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    /// <summary>Writes exceptions to the log: here a list the tests can read.</summary>
    public static partial class ExceptionLogger
    {
        public static readonly List<Exception> Logged = new List<Exception>();

        public static void logException(Exception e)
        {
            Logged.Add(e);
        }
    }
}
