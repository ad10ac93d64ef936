// Stands in for the host's named table: entries looked up by their current name, case-insensitive.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private List<ObjectId> _Records = new List<ObjectId>();

        public bool Has(string name) => Find(name) != null;

        public bool Has(ObjectId id) => _Records.Contains(id) && !id.IsErased;

        /// <summary>The entry by name; a missing name throws as the host does.</summary>
        public ObjectId this[string name]
        {
            get
            {
                SymbolTableRecord record = Find(name);
                if (record == null)
                {
                    throw new InvalidOperationException("eKeyNotFound: " + name);
                }
                return record.ObjectId;
            }
        }

        /// <summary>Adds the entry to the table and gives it an id in the table's drawing.</summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null)
            {
                throw new InvalidOperationException("eNoDatabase");
            }
            record.Name = UniqueName(record.Name);
            if (Find(record.Name) != null)
            {
                throw new InvalidOperationException("eDuplicateRecordName: " + record.Name);
            }
            ObjectId id = Database.AddDBObject(record);
            record.OwnerId = ObjectId;
            _Records.Add(id);
            return id;
        }

        /// <summary>The name the entry gets on Add; only the block table renames (anonymous blocks).</summary>
        protected virtual string UniqueName(string name) => name;

        protected SymbolTableRecord Find(string name)
        {
            foreach (ObjectId id in _Records)
            {
                var record = Database.Lookup(id) as SymbolTableRecord;
                if (record != null && !record.IsErased && string.Equals(record.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return record;
                }
            }
            return null;
        }

        protected IEnumerable<SymbolTableRecord> Records()
        {
            foreach (ObjectId id in _Records)
            {
                var record = Database.Lookup(id) as SymbolTableRecord;
                if (record != null && !record.IsErased)
                {
                    yield return record;
                }
            }
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            foreach (SymbolTableRecord record in Records())
            {
                yield return record.ObjectId;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected override void CopyCollections()
        {
            _Records = CopyList(_Records);
        }
    }
}
