// Stands in for the host's surface of a solid's face, bounded by the face's loops, over its base surface.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class ExternalBoundedSurface : Surface
    {
        public ExternalBoundedSurface(Surface baseSurface)
        {
            BaseSurface = baseSurface;
        }

        public Surface BaseSurface { get; }
    }
}
