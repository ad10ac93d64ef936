// Stands in for the platform's building project: its name and its tree of items, read from the project's drawing record.
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.AthProject.Model;
using Cpl_Net;

namespace Ath_CSharp.Models.AthProject
{
    public partial class Project
    {
        private readonly Ename _Id;
        private readonly List<Item> _Items = new List<Item>();

        public Project(Ename id, bool load)
        {
            _Id = id;
            if (load)
            {
                Update(false);
            }
        }

        public string Name { get; private set; } = "";

        /// <summary>Reads the project again: NAME, and the items under ITEMS (each with its own ITEMS).</summary>
        public void Update(bool refresh)
        {
            _Items.Clear();
            DtaFilePointer fp = DtaFilePointer.open(DtaType.NODE, DtaFilePointer.kRead, _Id);
            string name = "";
            fp.get(new DataKey("NAME"), ref name);
            Name = name;
            DataItem items = fp.get("ITEMS");
            if (items != null)
            {
                foreach (KeyValuePair<object, DataItem> entry in items.Children)
                {
                    _Items.Add(new Item(System.Convert.ToString(entry.Key), entry.Value, null));
                }
            }
            DtaFilePointer.close(ref fp);
        }

        /// <summary>The items of the project of the given kind; with recursive, their sub-items too.</summary>
        public IEnumerable<T> GetTreeItems<T>(bool recursive) where T : Item
        {
            IEnumerable<Item> items = recursive ? _Items.SelectMany(i => i.WithSubItems()) : _Items;
            return items.OfType<T>();
        }
    }
}
