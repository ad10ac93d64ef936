// Stands in for the host's options of a text prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptStringOptions
    {
        public PromptStringOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
