// Stands in for the host's answer to a point prompt.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptPointResult : PromptResult
    {
        public PromptPointResult(PromptStatus status, Point3d value, string stringResult) : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }
}
