// Stands in for the platform's LISP programs that apply library definitions: each call is recorded with its arguments.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspFcn
    {
        /// <summary>The use programs called, in order: name, then arguments.</summary>
        public static readonly List<object[]> UseCalls = new List<object[]>();

        public static bool BarCsInsert(Ename definition, DataItem parms)
        {
            UseCalls.Add(new object[] { "BarCsInsert", definition, parms?.Clone() });
            return !Ename.isNullOrEmpty(definition);
        }

        public static bool BgrSolid(Ename definition, string help)
        {
            UseCalls.Add(new object[] { "BgrSolid", definition, help });
            return !Ename.isNullOrEmpty(definition);
        }

        public static bool BgrProjection(Ename definition, string view, bool perspective, string help)
        {
            UseCalls.Add(new object[] { "BgrProjection", definition, view, perspective, help });
            return !Ename.isNullOrEmpty(definition);
        }

        public static bool RegionNew(Ename definition, int view, string help)
        {
            UseCalls.Add(new object[] { "RegionNew", definition, view, help });
            return !Ename.isNullOrEmpty(definition);
        }
    }
}
