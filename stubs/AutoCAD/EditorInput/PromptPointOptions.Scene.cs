// Stands in for the host's options of a point prompt.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message)
        {
        }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }

        public bool UseDashedLine { get; set; }

        public bool LimitsChecked { get; set; }
    }
}
