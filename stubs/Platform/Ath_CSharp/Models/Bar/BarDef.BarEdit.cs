// Stands in for the platform's bar definition: parts, glazings, variants and planar angle, with its label and unit.
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Bar.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarDef
    {
        public BarDef()
        {
        }

        public IDictionary<string, IBarPartDef> Parts { get; } = new Dictionary<string, IBarPartDef>();

        public string ItemNumber { get; set; }

        public string Label { get; set; }

        public lUnit DefinitionUnit { get; set; } = lUnit.kMillimeter;

        /// <summary>The glazings by their key (the clamping thickness).</summary>
        public IDictionary<string, BarGlazing> Glazings { get; } = new Dictionary<string, BarGlazing>();

        public string DefaultGlazingKey { get; set; }

        public BarGlazing DefaultGlazing => DefaultGlazingKey != null && Glazings.TryGetValue(DefaultGlazingKey, out BarGlazing g) ? g : null;

        public List<BarDefVariant> Variants { get; } = new List<BarDefVariant>();

        public PlanarAngleDef PlanarAngle { get; set; }

        public string ToFormattedLabel() => Label ?? string.Empty;

        /// <summary>Removes the part and its glazing and planar-angle entries.</summary>
        public void RemovePart(string key)
        {
            Parts.Remove(key);
            foreach (BarGlazing glazing in Glazings.Values)
            {
                glazing.Parts.Remove(key);
            }
            PlanarAngle?.Parts.Remove(key);
        }

        public void AddPart(IBarPartDef part, string key)
        {
            Parts[key] = part;
        }

        /// <summary>Makes the part an extension of the other (none when null).</summary>
        public void SetPartExtension(IBarPartDef part, IExtendablePart extended)
        {
            if (part is BarPartDef p)
            {
                p.ExtendedPartId = extended?.Key;
            }
        }

        /// <summary>The next free numeric part key.</summary>
        internal int MaxIndex => Parts.Keys.Select(k => int.TryParse(k, out int i) ? i : 0).DefaultIfEmpty(0).Max();
    }
}
