// Stands in for the platform's kinds of interactive transformation (both spellings the callers use name one kind).
namespace Cpl_Net
{
    public enum TransformationType
    {
        translation = 0,
        Translation = 0,
        rotation = 1,
        Rotation = 1,
        reflection = 2,
        Reflection = 2,
    }
}
