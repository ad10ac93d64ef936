// Stands in for the platform's outcome of one step of an interactive transformation (more steps follow after Continue).
namespace Cpl_Net
{
    public enum TransformationStepResult
    {
        finished = 0,
        cancelled = 1,
        interrupted = 2,
        Continue = 3,
        Error = 4,
    }
}
