// Stands in for the host's drawing tables: block table with model and paper space, layers, named objects, handles.
using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        private ObjectId _BlockTableId;
        private ObjectId _LayerTableId;
        private ObjectId _NamedObjectsDictionaryId;
        private ObjectId _ModelSpaceId;

        /// <summary>A drawing without a document (the default drawing's tables are made on first use).</summary>
        public Database(bool buildDefaultDrawing, bool noDocument) : this((Document)null)
        {
        }

        public bool TileMode { get; set; } = true;

        public ObjectId BlockTableId
        {
            get
            {
                EnsureTables();
                return _BlockTableId;
            }
        }

        public ObjectId LayerTableId
        {
            get
            {
                EnsureTables();
                return _LayerTableId;
            }
        }

        public ObjectId NamedObjectsDictionaryId
        {
            get
            {
                EnsureTables();
                return _NamedObjectsDictionaryId;
            }
        }

        public ObjectId CurrentSpaceId
        {
            get
            {
                EnsureTables();
                return _ModelSpaceId;
            }
        }

        public ObjectId Clayer
        {
            get { return ((SymbolTable)Lookup(LayerTableId))["0"]; }
            set { }
        }

        /// <summary>The object of this drawing with the handle; null id when there is none.</summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int reserved)
        {
            DBObject obj;
            if (_Objects.TryGetValue(handle.Value, out obj) && obj.Database == this)
            {
                return obj.ObjectId;
            }
            if (createIfNotFound)
            {
                throw new InvalidOperationException("eNotImplemented: create by handle");
            }
            return ObjectId.Null;
        }

        /// <summary>Makes the tables of an empty drawing: model and paper space, layer "0", the named-objects dictionary.</summary>
        private void EnsureTables()
        {
            if (!_BlockTableId.IsNull)
            {
                return;
            }
            var blocks = new BlockTable();
            _BlockTableId = AddDBObject(blocks);
            _ModelSpaceId = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            var layers = new LayerTable();
            _LayerTableId = AddDBObject(layers);
            layers.Add(new LayerTableRecord { Name = "0" });
            _NamedObjectsDictionaryId = AddDBObject(new DBDictionary());
        }

        /// <summary>Puts the object back under its id (a transaction's abort).</summary>
        internal static void Restore(DBObject state)
        {
            _Objects[state.ObjectId.OldId] = state;
        }

        /// <summary>Takes the object out of the drawing (the abort of the transaction that added it).</summary>
        internal static void Forget(ObjectId id)
        {
            _Objects.Remove(id.OldId);
        }
    }
}
