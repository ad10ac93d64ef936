// Stands in for the platform's side of a baseline (along it, to its right or to its left).
namespace Ath_CSharp.VMs.Ath_K3DForm
{
    public enum Orientation
    {
        Parallel = 0,
        Right = 1,
        Left = 2,
    }
}
