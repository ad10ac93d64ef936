// Stands in for the platform's bar services: whether a bar definition has parameters of its own.
using Cpl_Net;

namespace Ath_CSharp
{
    /// <summary>Bar services of the engine.</summary>
    public static partial class ath
    {
        /// <summary>Whether the bar definition has parameters.</summary>
        public static bool bar_parmp(DtaFilePointer definition)
        {
            DataItem parm = definition.get(new DataKey("PARM"));
            return parm != null && !parm.isEmpty();
        }
    }
}
