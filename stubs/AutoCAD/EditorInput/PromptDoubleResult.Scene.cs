// Stands in for the host's answer to a number prompt that ended on a keyword.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptDoubleResult
    {
        public PromptDoubleResult(PromptStatus status, double value, string stringResult) : base(status, stringResult)
        {
            Value = value;
        }
    }
}
