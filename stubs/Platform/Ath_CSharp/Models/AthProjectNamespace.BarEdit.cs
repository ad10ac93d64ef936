// Stands in for the platform's project model namespace, which the profile command imports and uses nothing from.
namespace Ath_CSharp.Models.AthProject
{
    internal static partial class AthProjectNamespace
    {
    }
}
