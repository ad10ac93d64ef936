// Stands in for the host's drawable objects: releasing one (it holds nothing here, it is only marked).
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class Drawable : System.IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
