// Stands in for the platform's kinds of interactive transformation; the spellings of one kind share its value.
namespace Cpl_Net
{
    public enum TransformationType
    {
        kMove = 0,
        translation = 0,
        Translation = 0,
        Place = 0,
        kRotation = 1,
        rotation = 1,
        Rotation = 1,
        Rotate = 1,
        reflection = 2,
    }
}
