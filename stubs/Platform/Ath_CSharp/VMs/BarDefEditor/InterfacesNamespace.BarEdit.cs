// Stands in for the platform's namespace of the bar editor's view-model interfaces, which the editor imports and uses nothing from.
namespace Ath_CSharp.VMs.BarDefEditor.Interfaces
{
    internal static partial class InterfacesNamespace
    {
    }
}
