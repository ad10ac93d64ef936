// Stands in for the host's entity transparency: by layer, by block or an alpha value.
namespace Autodesk.AutoCAD.Colors
{
    public partial struct Transparency
    {
        public Transparency(byte alpha)
        {
            Alpha = alpha;
            TransparencyMethod = TransparencyMethod.ByAlpha;
        }

        public Transparency(TransparencyMethod method)
        {
            Alpha = 255;
            TransparencyMethod = method;
        }

        public byte Alpha { get; }

        public TransparencyMethod TransparencyMethod { get; }

        public bool IsByAlpha => TransparencyMethod == TransparencyMethod.ByAlpha;

        public bool IsByBlock => TransparencyMethod == TransparencyMethod.ByBlock;

        public bool IsByLayer => TransparencyMethod == TransparencyMethod.ByLayer;
    }
}
