// Stands in for the platform's cut class of parts and slice planes.
using System;
using Cpl_Net;

namespace NetBase.Model.General
{
    /// <summary>The cut class of a part or slice plane.</summary>
    public partial class CutClass
    {
        public CutClass(string name)
        {
            Name = name;
        }

        public static CutClass Basic { get; } = new CutClass("BASIC");

        public string Name { get; }

        public override bool Equals(object obj) => obj is CutClass c && c.Name == Name;

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public override string ToString() => Name;
    }
}
