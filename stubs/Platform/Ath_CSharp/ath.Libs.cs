// Stands in for the platform's bar functions: whether a bar definition is parametric (has parameters of its own).
using Cpl_Net;

namespace Ath_CSharp
{
    public static partial class ath
    {
        public static bool bar_parmp(DtaFilePointer definition)
        {
            return definition != null && definition.get("PARM") != null;
        }
    }
}
