// Stands in for the host's options of an angle prompt (radians).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptAngleOptions : PromptOptions
    {
        public PromptAngleOptions(string message) : base(message)
        {
        }

        public double DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }

        public bool AllowZero { get; set; } = true;

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }

        public bool UseDashedLine { get; set; }
    }
}
