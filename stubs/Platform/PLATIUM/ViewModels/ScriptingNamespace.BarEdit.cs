// Stands in for the platform's scripting namespace, which the bar editor imports and uses nothing from.
namespace PLATIUM.ViewModels.Scripting
{
    internal static partial class ScriptingNamespace
    {
    }
}
