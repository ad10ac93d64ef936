// Stands in for the platform's item of a building project: one drawing object with its name, kind and attributes.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;

namespace Ath_CSharp.Models.AthProject.Model
{
    public partial class Item
    {
        private readonly List<Item> _SubItems = new List<Item>();

        internal Item(string number, DataItem data, Item parent)
        {
            Number = number;
            Parent = parent;
            string name = "";
            string type = "";
            data.get("NAME", ref name);
            data.get("TYPE", ref type);
            Name = name;
            Type = type;
            object entity = data.Find("ENAME")?.Value;
            Entity = entity is Ename e ? e : entity is long l ? new Ename(l) : null;
            Attributes = data.get("ATTR");
            DataItem subItems = data.Find("ITEMS");
            if (subItems != null)
            {
                foreach (KeyValuePair<object, DataItem> entry in subItems.Children)
                {
                    _SubItems.Add(new Item(System.Convert.ToString(entry.Key), entry.Value, this));
                }
            }
        }

        public string Number { get; }
        public string Name { get; }
        public string Type { get; }
        public Item Parent { get; }
        public Ename Entity { get; }
        public DataItem Attributes { get; }

        /// <summary>Valid while the drawing object it stands for is there (an item without one is a pure grouping).</summary>
        public bool IsValid
        {
            get
            {
                if (Entity == null)
                {
                    return true;
                }
                var id = new ObjectId(new System.IntPtr(Entity.e0));
                return id.IsValid && !id.IsErased;
            }
        }

        internal IEnumerable<Item> WithSubItems() => new[] { this }.Concat(_SubItems.SelectMany(i => i.WithSubItems()));
    }
}
