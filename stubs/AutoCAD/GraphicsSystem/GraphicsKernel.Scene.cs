// Stands in for the host's graphics kernel chosen by a descriptor.
namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class GraphicsKernel
    {
        internal GraphicsKernel(KernelDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public KernelDescriptor Descriptor { get; }
    }
}
