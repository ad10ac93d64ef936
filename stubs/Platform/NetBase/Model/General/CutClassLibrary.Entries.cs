// Stands in for the platform's cut class library: the cut classes in their order.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace NetBase.Model.General
{
    public partial class CutClassLibrary
    {
        /// <summary>The classes; names are unique (case-insensitive).</summary>
        public ObservableCollection<CutClass> Items { get; } = new ObservableCollection<CutClass>();

        public bool Contains(string name) => Get(name) != null;

        /// <summary>The class of that name, or null.</summary>
        public CutClass Get(string name) => Items.FirstOrDefault(c => string.Equals(c.Name, name ?? "", StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds a class, or gives the one of that name already there.</summary>
        public CutClass Add(string name, string description)
        {
            CutClass existing = Get(name);
            if (existing != null)
            {
                return existing;
            }
            var cutClass = new CutClass(name, description, false);
            Items.Add(cutClass);
            return cutClass;
        }

        /// <summary>Adds a class the drawing uses but the library lacks, so that it can be shown and chosen.</summary>
        public CutClass AddContextClass(string name)
        {
            CutClass existing = Get(name);
            if (existing != null)
            {
                return existing;
            }
            var cutClass = new CutClass(name, "", true);
            Items.Add(cutClass);
            return cutClass;
        }

        public bool Remove(CutClass cutClass) => Items.Remove(cutClass);
    }
}
