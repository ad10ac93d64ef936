// Stands in for the platform's view directions of a preview.
namespace Ath_CSharp.VMs.GdxFolder
{
    public enum GdxView
    {
        ISOMETRIC = 0,
        FRONT = 1,
        TOP = 2,
        SIMPLIFIED = 3,
    }
}
