// Stands in for the platform's BIM export model: the project's items that can be exported.
using System.Collections.Generic;
using System.Linq;

namespace Ath_CSharp.Models.BimExport
{
    public partial class BimProject
    {
        public string Name { get; set; }

        public List<BimItem> Items { get; } = new List<BimItem>();

        /// <summary>Sets the item's attributes to the given ones, keeping the others; an unknown item number changes nothing.</summary>
        public void ModifyAttributes(string itemNumber, IDictionary<string, string> attributes)
        {
            BimItem item = Items.FirstOrDefault(i => i.ItemNumber == itemNumber);
            if (item == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> attribute in attributes)
            {
                item.Attributes[attribute.Key] = attribute.Value;
            }
        }
    }
}
