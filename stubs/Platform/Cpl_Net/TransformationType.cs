// Stands in for the platform's kinds of interactive transformation (all spellings the callers use name one kind).
namespace Cpl_Net
{
    public enum TransformationType
    {
        translation = 0,
        Translation = 0,
        kMove = 0,
        Place = 0,
        rotation = 1,
        Rotation = 1,
        kRotation = 1,
        Rotate = 1,
        reflection = 2,
        Reflection = 2,
    }
}
