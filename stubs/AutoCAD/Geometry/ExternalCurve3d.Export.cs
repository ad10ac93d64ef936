// Stands in for the host's curve that wraps the native curve of a solid's edge.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class ExternalCurve3d : Curve3d
    {
        public ExternalCurve3d(Curve3d nativeCurve)
        {
            NativeCurve = nativeCurve;
        }

        public Curve3d NativeCurve { get; }
    }
}
