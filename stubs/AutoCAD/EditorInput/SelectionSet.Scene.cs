// Stands in for the host's selection set: the picked objects in order.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly ObjectId[] _Ids;

        private SelectionSet(ObjectId[] ids)
        {
            _Ids = ids;
        }

        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet((ObjectId[])ids.Clone());

        public int Count => _Ids.Length;

        public SelectedObject this[int index] => new SelectedObject(_Ids[index]);

        public ObjectId[] GetObjectIds() => (ObjectId[])_Ids.Clone();

        public IEnumerator<SelectedObject> GetEnumerator()
        {
            foreach (ObjectId id in _Ids)
            {
                yield return new SelectedObject(id);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
