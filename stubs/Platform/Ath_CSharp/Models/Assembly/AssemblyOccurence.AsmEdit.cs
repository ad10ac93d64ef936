// Stands in for the platform's occurrence of another assembly definition inside an assembly.
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.Assembly
{
    public partial class AssemblyOccurence : ComponentDefinition
    {
        internal override string DefaultGenType => "BGR";

        /// <summary>The library definition referred to.</summary>
        public Ename Reference { get; internal set; }

        /// <summary>The definition referred to; null when the reference is not resolved.</summary>
        public IAssemblyDefinition AssemblyDefinition { get; internal set; }
    }
}
