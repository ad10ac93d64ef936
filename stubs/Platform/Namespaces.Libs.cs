// Stands in for platform namespaces the library and use commands import but use nothing from: one marker type each.
namespace Cpl_CSharp
{
    internal static partial class LibsNamespace
    {
    }
}

namespace Ath_CSharp.VMs.ObjectPlacementVMs
{
    internal static partial class LibsNamespace
    {
    }
}

namespace PLATIUM.GeometryModel.Directions
{
    internal static partial class LibsNamespace
    {
    }
}
