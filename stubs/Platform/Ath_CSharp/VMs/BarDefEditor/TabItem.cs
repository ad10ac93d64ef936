// Stands in for the platform's tabs of the bar definition editor.
namespace Ath_CSharp.VMs.BarDefEditor
{
    public enum TabItem
    {
        MAIN = 0,
        VARIANTS = 1,
        GLAZING = 2,
        PLANAR_ANGLE = 3,
    }
}
