// Stands in for the platform's options of taking over the properties of a DXF definition.
namespace Ath_CSharp.VMs.Libraries
{
    public enum PropsOptions
    {
        Separate = 0,
        Combine = 1,
    }
}
