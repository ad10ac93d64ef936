// Stands in for the host's list of object ids.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _Ids = new List<ObjectId>();

        public ObjectIdCollection()
        {
        }

        public ObjectIdCollection(ObjectId[] ids)
        {
            _Ids.AddRange(ids);
        }

        public int Count => _Ids.Count;

        public ObjectId this[int index]
        {
            get { return _Ids[index]; }
            set { _Ids[index] = value; }
        }

        public int Add(ObjectId id)
        {
            _Ids.Add(id);
            return _Ids.Count - 1;
        }

        public void Remove(ObjectId id)
        {
            _Ids.Remove(id);
        }

        public bool Contains(ObjectId id) => _Ids.Contains(id);

        public void Clear()
        {
            _Ids.Clear();
        }

        public IEnumerator<ObjectId> GetEnumerator() => _Ids.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _Ids.GetEnumerator();
    }
}
