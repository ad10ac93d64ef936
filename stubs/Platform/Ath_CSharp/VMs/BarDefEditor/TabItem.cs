// Stands in for the platform's tabs of the bar definition editor (None until the view shows one).
namespace Ath_CSharp.VMs.BarDefEditor
{
    public enum TabItem
    {
        None = -1,
        MAIN = 0,
        VARIANTS = 1,
        GLAZING = 2,
        PLANAR_ANGLE = 3,
    }
}
