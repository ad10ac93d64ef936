// Stands in for the platform's BIM export item: one exported object with its number and attributes.
using System.Collections.Generic;

namespace Ath_CSharp.Models.BimExport
{
    public partial class BimItem
    {
        public string ItemNumber { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public IDictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }
}
