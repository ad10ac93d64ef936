// Stands in for the host's options of a number prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message)
        {
        }

        public double DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }

        public bool AllowNegative { get; set; } = true;

        public bool AllowZero { get; set; } = true;
    }
}
