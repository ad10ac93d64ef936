// Stands in for the platform's error log: the exceptions in order, also written to the trace.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public static partial class ExceptionLogger
    {
        public static IList<Exception> Logged { get; } = new List<Exception>();

        public static void logException(Exception exception)
        {
            Logged.Add(exception);
            System.Diagnostics.Trace.WriteLine(exception);
        }
    }
}
