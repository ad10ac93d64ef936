// Stands in for the platform's selection of several components.
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Assembly;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    /// <summary>Several selected components.</summary>
    public partial class MultiAssemblyPartVM : IAssemblyPartVM
    {
        public MultiAssemblyPartVM(IEnumerable<AssemblyPartVM> parts)
        {
            Parts = parts.ToList();
        }

        public List<AssemblyPartVM> Parts { get; }

        public System.Type ComponentType
        {
            get
            {
                var types = Parts.Select(p => p.ComponentType).Distinct().ToList();
                return types.Count == 1 ? types[0] : null;
            }
        }
    }
}
