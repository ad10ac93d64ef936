// Stands in for platform namespaces the object editors import but use nothing from: one marker type each.
namespace AplDictColVM
{
    internal static partial class ObjEditNamespace
    {
    }
}

namespace NetBase.Utilities
{
    internal static partial class ObjEditNamespace
    {
    }
}

namespace PLATIUM.Views.GraphView
{
    internal static partial class ObjEditNamespace
    {
    }
}

namespace Ath_Net.Model.Libs
{
    internal static partial class ObjEditNamespace
    {
    }
}

namespace Cpl_Net.Automation
{
    internal static partial class ObjEditNamespace
    {
    }
}

namespace PLATIUM.Model.Interfaces
{
    internal static partial class ObjEditNamespace
    {
    }
}
