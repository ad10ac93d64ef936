// Stands in for the host's ways a transparency is given.
namespace Autodesk.AutoCAD.Colors
{
    public enum TransparencyMethod
    {
        ByLayer = 0,
        ByBlock = 1,
        ByAlpha = 2,
    }
}
