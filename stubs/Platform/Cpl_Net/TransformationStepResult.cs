// Stands in for the platform's outcome of one step of an interactive transformation (Error names a cancelled step).
namespace Cpl_Net
{
    public enum TransformationStepResult
    {
        finished = 0,
        cancelled = 1,
        Error = 1,
        interrupted = 2,
        /// <summary>The step is done and more steps follow.</summary>
        Continue = 3,
    }
}
