// Stands in for the host's path to a part of an entity: the ids from the outer block down.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct FullSubentityPath
    {
        public FullSubentityPath(ObjectId[] objectIds)
        {
            ObjectIds = objectIds;
        }

        public ObjectId[] ObjectIds { get; }
    }
}
