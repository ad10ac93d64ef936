// Stands in for the platform's kinds of interactive transformation (two spellings of each kind).
namespace Cpl_Net
{
    public enum TransformationType
    {
        translation = 0,
        kMove = 0,
        rotation = 1,
        kRotation = 1,
        reflection = 2,
    }
}
