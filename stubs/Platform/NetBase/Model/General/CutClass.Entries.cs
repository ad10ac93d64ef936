// Stands in for the platform's cut class: a named class of cut (saw cut, mitre, ...) a profile is cut with.
using System;

namespace NetBase.Model.General
{
    /// <summary>A cut class by name; a context class is one the drawing uses that the library lacks.</summary>
    public partial class CutClass : IEquatable<CutClass>
    {
        public CutClass(string name) : this(name, "", false)
        {
        }

        public CutClass(string name, string description, bool isContextClass)
        {
            Name = name ?? "";
            Description = description ?? "";
            IsContextClass = isContextClass;
        }

        /// <summary>No cut class (the empty name).</summary>
        public static CutClass None { get; } = new CutClass("");

        public string Name { get; }

        public string Description { get; set; }

        public bool IsContextClass { get; set; }

        public bool Equals(CutClass other) => other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as CutClass);

        public override int GetHashCode() => Name.ToUpperInvariant().GetHashCode();

        public override string ToString() => Name;
    }
}
