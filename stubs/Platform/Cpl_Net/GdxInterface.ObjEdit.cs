// Stands in for the platform's preview image handle.
namespace Cpl_Net
{
    public partial class GdxInterface
    {
    }
}
