// Stands in for the host's event data of objects being added to a selection: a handler may take some out again.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class SelectionAddedEventArgs : EventArgs
    {
        private readonly HashSet<int> _Removed = new HashSet<int>();

        public SelectionAddedEventArgs(SelectionSet added)
        {
            AddedObjects = added;
        }

        public SelectionSet AddedObjects { get; }

        /// <summary>Takes the added object at the index out of the selection.</summary>
        public void Remove(int index)
        {
            _Removed.Add(index);
        }

        /// <summary>The added objects that no handler took out.</summary>
        internal ObjectId[] Kept()
        {
            var kept = new List<ObjectId>();
            ObjectId[] ids = AddedObjects.GetObjectIds();
            for (int i = 0; i < ids.Length; i++)
            {
                if (!_Removed.Contains(i))
                {
                    kept.Add(ids[i]);
                }
            }
            return kept.ToArray();
        }
    }
}
