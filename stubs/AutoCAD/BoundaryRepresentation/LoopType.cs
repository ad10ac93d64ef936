// Stands in for the host's kinds of face loops.
namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public enum LoopType
    {
        LoopUnclassified = 0,
        LoopExterior = 1,
        LoopInterior = 2,
        LoopWinding = 3,
    }
}
