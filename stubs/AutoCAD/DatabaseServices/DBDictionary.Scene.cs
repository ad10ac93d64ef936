// Stands in for the host's dictionary object: named entries that own other database objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private List<KeyValuePair<string, ObjectId>> _Entries = new List<KeyValuePair<string, ObjectId>>();

        public int Count => _Entries.Count;

        public bool Contains(string key) => IndexOf(key) >= 0;

        public bool Contains(ObjectId id) => _Entries.Exists(e => e.Value == id);

        public ObjectId GetAt(string key)
        {
            int i = IndexOf(key);
            if (i < 0)
            {
                // A missing key throws InvalidOperationException in this stub, where AutoCAD
                // throws its own Runtime.Exception, so a catch written for that type does not see
                // it here.
                throw new InvalidOperationException("eKeyNotFound: " + key);
            }
            return _Entries[i].Value;
        }

        /// <summary>Puts the object under the key, replacing an entry of that key; the object joins the dictionary's drawing.</summary>
        public ObjectId SetAt(string key, DBObject value)
        {
            if (Database == null)
            {
                throw new InvalidOperationException("eNoDatabase");
            }
            ObjectId id = Database.AddDBObject(value);
            value.OwnerId = ObjectId;
            int i = IndexOf(key);
            if (i >= 0)
            {
                _Entries[i] = new KeyValuePair<string, ObjectId>(key, id);
            }
            else
            {
                _Entries.Add(new KeyValuePair<string, ObjectId>(key, id));
            }
            return id;
        }

        public void Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0)
            {
                throw new InvalidOperationException("eKeyNotFound: " + key);
            }
            _Entries.RemoveAt(i);
        }

        private int IndexOf(string key) => _Entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<string, ObjectId> entry in _Entries)
            {
                yield return new DBDictionaryEntry(entry.Key, entry.Value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected override void CopyCollections()
        {
            _Entries = CopyList(_Entries);
        }
    }
}
