// Stands in for the platform's bar definition: its parts by key.
using System.Collections.Generic;
using System.Linq;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarDef
    {
        private readonly Dictionary<string, BarPartDef> _Parts = new Dictionary<string, BarPartDef>();

        public IDictionary<string, BarPartDef> Parts => _Parts;

        /// <summary>The parts that are not extensions of other parts.</summary>
        public IEnumerable<BarPartDef> MainParts => _Parts.Values.Where(p => string.IsNullOrEmpty(p.ExtendedPartId));
    }
}
