// Stands in for the host's options of a text prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message)
        {
        }

        public bool AllowSpaces { get; set; }

        public string DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }
    }
}
