// Stands in for the platform's exception log.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public static partial class ExceptionLogger
    {
        /// <summary>The exceptions logged, oldest first.</summary>
        public static readonly List<Exception> Logged = new List<Exception>();

        public static void logException(Exception e)
        {
            Logged.Add(e);
            Console.Error.WriteLine("; " + e.GetType().Name + ": " + e.Message);
        }
    }
}
