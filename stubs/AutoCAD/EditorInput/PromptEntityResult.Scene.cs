// Stands in for the host's answer to an entity prompt.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptEntityResult : PromptResult
    {
        public PromptEntityResult(PromptStatus status, ObjectId id, Point3d pickedPoint, string stringResult) : base(status, stringResult)
        {
            ObjectId = id;
            PickedPoint = pickedPoint;
        }

        public ObjectId ObjectId { get; }

        public Point3d PickedPoint { get; }
    }
}
