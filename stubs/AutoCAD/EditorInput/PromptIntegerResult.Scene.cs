// Stands in for the host's answer to an integer prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptIntegerResult : PromptResult
    {
        public PromptIntegerResult(PromptStatus status, int value, string stringResult) : base(status, stringResult)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
