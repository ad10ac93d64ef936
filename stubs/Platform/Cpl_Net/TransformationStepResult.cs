// Stands in for the platform's result of one step of an interactive transformation.
namespace Cpl_Net
{
    public enum TransformationStepResult
    {
        /// <summary>The step ended without a result (cancelled, or failed).</summary>
        cancelled = 0,
        Error = 0,
        /// <summary>All steps are done.</summary>
        finished = 1,
        /// <summary>Another command took over the input.</summary>
        interrupted = 2,
        /// <summary>The step is done and more steps follow.</summary>
        Continue = 3,
    }
}
