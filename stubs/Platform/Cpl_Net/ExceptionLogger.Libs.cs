// Stands in for the platform's log of exceptions it caught.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public static partial class ExceptionLogger
    {
        public static readonly List<Exception> Logged = new List<Exception>();

        public static void logException(Exception e)
        {
            Logged.Add(e);
        }
    }
}
