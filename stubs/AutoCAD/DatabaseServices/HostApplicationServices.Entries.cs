// Stands in for the host's application services: its environment settings (the support search path ACAD, ...).
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        /// <summary>The host's environment settings; an unset one comes from the process environment.</summary>
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        public string GetEnvironmentVariable(string name)
        {
            string value;
            return Environment.TryGetValue(name, out value) ? value : System.Environment.GetEnvironmentVariable(name) ?? "";
        }
    }
}
