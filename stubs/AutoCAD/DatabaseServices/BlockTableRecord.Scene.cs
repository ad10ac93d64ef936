// Stands in for the host's block definition: the entities it owns, in order.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private List<ObjectId> _Entities = new List<ObjectId>();

        public Point3d Origin { get; set; }

        public bool IsAnonymous => Name.StartsWith("*U", StringComparison.OrdinalIgnoreCase);

        public bool IsLayout => string.Equals(Name, ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);

        /// <summary>Gives the entity an id in this block's drawing and makes the block its owner.</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            // Unlike AutoCAD, this needs no block opened for write. When the block is in no
            // drawing it throws InvalidOperationException rather than the host's runtime
            // exception.
            if (Database == null)
            {
                throw new InvalidOperationException("eNoDatabase");
            }
            ObjectId id = Database.AddDBObject(entity);
            entity.OwnerId = ObjectId;
            _Entities.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            foreach (ObjectId id in _Entities)
            {
                if (!id.IsErased && Database.Lookup(id) != null)
                {
                    yield return id;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected override void CopyCollections()
        {
            _Entities = CopyList(_Entities);
        }
    }
}
