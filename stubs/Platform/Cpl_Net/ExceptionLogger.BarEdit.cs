// Stands in for the platform's error log: logged exceptions go to standard error and are kept for a look.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public static partial class ExceptionLogger
    {
        public static readonly List<Exception> Logged = new List<Exception>();

        public static void logException(Exception ex)
        {
            lock (Logged)
            {
                Logged.Add(ex);
            }
            Console.Error.WriteLine(ex);
        }
    }
}
