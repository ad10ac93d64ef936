// Stands in for the host's options of an integer prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message)
        {
        }

        public int DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }

        public bool AllowNegative { get; set; } = true;

        public bool AllowZero { get; set; } = true;

        public int LowerLimit { get; set; } = int.MinValue;

        public int UpperLimit { get; set; } = int.MaxValue;
    }
}
