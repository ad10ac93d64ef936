// Stands in for the platform's assembly definition: its own data and its components.
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.Assembly
{
    public partial class AssemblyDefinition : IAssemblyDefinition
    {
        private readonly List<ComponentDefinition> _Components = new List<ComponentDefinition>();

        /// <summary>The library definition this was read from; null for one not in the library.</summary>
        public Ename Id { get; internal set; }

        public string Name { get; set; }

        public string Label { get; set; }

        public string ItemNumber { get; set; }

        public lUnit DefinitionUnit { get; set; } = lUnit.kMillimeter;

        public IReadOnlyList<ComponentDefinition> Components => _Components;

        /// <summary>The parts (components that are not occurrences).</summary>
        public IEnumerable<IPartDefinition> Parts => _Components.OfType<IPartDefinition>();

        public IEnumerable<AssemblyOccurence> Occurences => _Components.OfType<AssemblyOccurence>();

        public string ToFormattedLabel() => string.IsNullOrEmpty(Label) ? Name : Label;

        internal void Add(ComponentDefinition component)
        {
            if (!_Components.Contains(component))
            {
                _Components.Add(component);
            }
        }

        internal void Replace(ComponentDefinition old, ComponentDefinition component)
        {
            int i = _Components.IndexOf(old);
            if (i < 0)
            {
                Add(component);
            }
            else
            {
                _Components[i] = component;
            }
        }

        internal bool Remove(ComponentDefinition component) => _Components.Remove(component);

        internal void CopyFrom(AssemblyDefinition other)
        {
            Id = other.Id;
            Name = other.Name;
            Label = other.Label;
            ItemNumber = other.ItemNumber;
            DefinitionUnit = other.DefinitionUnit;
            _Components.Clear();
            _Components.AddRange(other._Components);
        }

        /// <summary>Whether the other definition is this one or is referred to from it, at any depth.</summary>
        public bool Contains(AssemblyDefinition other)
        {
            return Contains(other, new HashSet<AssemblyDefinition>());
        }

        private bool Contains(AssemblyDefinition other, HashSet<AssemblyDefinition> visited)
        {
            if (other == null || !visited.Add(this))
            {
                return false;
            }
            if (IsSame(other))
            {
                return true;
            }
            return Occurences.Select(o => o.AssemblyDefinition).OfType<AssemblyDefinition>().Any(d => d.Contains(other, visited));
        }

        private bool IsSame(AssemblyDefinition other)
        {
            return ReferenceEquals(this, other) || !Ename.isNullOrEmpty(Id) && Id.Equals(other.Id);
        }

        public override string ToString() => Name;
    }
}
