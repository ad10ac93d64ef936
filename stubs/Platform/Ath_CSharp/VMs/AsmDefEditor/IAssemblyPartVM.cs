// Stands in for the platform's selected component(s) of the assembly editor.
namespace Ath_CSharp.VMs.AsmDefEditor
{
    public interface IAssemblyPartVM
    {
        /// <summary>The type of the component(s); null when a selection mixes types.</summary>
        System.Type ComponentType { get; }
    }
}
