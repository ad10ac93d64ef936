// Stands in for the platform's reasons an assembly definition was converted on reading, or cannot be edited.
namespace Ath_CSharp.Models.AsmDefEditor
{
    public enum AssemblyStatus
    {
        ContainsVariants,
        DeprecatedParts,
        ProjectionActivated,
        TransformationChanged,
    }
}
