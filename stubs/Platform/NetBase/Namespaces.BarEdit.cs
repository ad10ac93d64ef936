// Stands in for the platform's namespaces of controls, helpers and WPF utilities, which the raster editor imports and uses nothing from.
namespace NetBase.Controls
{
    internal static partial class ControlsNamespace
    {
    }
}

namespace NetBase.Helpers
{
    internal static partial class HelpersNamespace
    {
    }
}

namespace NetBase.Wpf
{
    internal static partial class WpfNamespace
    {
    }
}
