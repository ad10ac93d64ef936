// Stands in for the platform's bar definition: its main parts as the assembly editor reads them.
using System.Collections.Generic;
using System.Linq;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarDef
    {
        /// <summary>The parts that are not extensions of other parts, in the definition's unit.</summary>
        public IEnumerable<BarMainPartDef> MainParts => Parts.Values.Where(p => !p.IsExtension).Select(p => new BarMainPartDef(p, DefinitionUnit));
    }
}
