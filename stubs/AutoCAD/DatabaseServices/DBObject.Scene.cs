// Stands in for the host's database object: handle, cloning and the state a transaction restores on abort.
using System.Collections.Generic;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBObject : Drawable
    {
        /// <summary>The transaction that last opened the object for read (an UpgradeOpen makes it keep the state).</summary>
        internal Transaction OpenedIn;

        public ObjectId Id => ObjectId;

        public Handle Handle => new Handle(ObjectId.OldId);

        public bool IsNewObject => ObjectId.IsNull;

        /// <summary>A copy outside the database: no id, not erased.</summary>
        public virtual object Clone()
        {
            DBObject copy = CopyState();
            copy.ObjectId = ObjectId.Null;
            copy.Database = null;
            copy.OwnerId = ObjectId.Null;
            copy.IsErased = false;
            return copy;
        }

        /// <summary>A copy of the object's state, its collections copied, so that later changes leave it as it is.</summary>
        internal DBObject CopyState()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.CopyCollections();
            return copy;
        }

        /// <summary>Gives the copy made by MemberwiseClone its own collections.</summary>
        protected virtual void CopyCollections()
        {
        }

        protected static List<T> CopyList<T>(List<T> list) => list == null ? null : new List<T>(list);
    }
}
