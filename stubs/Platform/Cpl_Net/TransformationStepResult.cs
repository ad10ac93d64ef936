// Stands in for the platform's outcome of one step of an interactive transformation.
namespace Cpl_Net
{
    public enum TransformationStepResult
    {
        finished = 0,
        cancelled = 1,
        interrupted = 2,
    }
}
