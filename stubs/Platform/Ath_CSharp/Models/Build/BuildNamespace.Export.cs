// Stands in for the platform's build model namespace, which the project export imports and uses nothing from.
namespace Ath_CSharp.Models.Build
{
    internal static partial class BuildNamespace
    {
    }
}
