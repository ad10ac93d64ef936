// Stands in for the host's answer to a selection prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptSelectionResult
    {
        public PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }
}
