// Stands in for the host's block definition: taking entities over from the block that owns them.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockTableRecord
    {
        /// <summary>Moves the entities (of this drawing) out of their owning block into this one.</summary>
        public void AssumeOwnershipOf(ObjectIdCollection entityIds)
        {
            foreach (ObjectId id in entityIds)
            {
                var entity = Database.Lookup(id) as Entity;
                if (entity == null || entity.Database != Database)
                {
                    continue;
                }
                var owner = Database.Lookup(entity.OwnerId) as BlockTableRecord;
                // Opened in the top transaction (when there is one), so that an abort gives them back.
                Transaction top = Database.TransactionManager.TopTransaction;
                top?.GetObject(id, OpenMode.ForWrite);
                if (owner != null)
                {
                    top?.GetObject(owner.ObjectId, OpenMode.ForWrite);
                }
                owner?._Entities.Remove(id);
                if (!_Entities.Contains(id))
                {
                    _Entities.Add(id);
                }
                entity.OwnerId = ObjectId;
            }
        }
    }
}
