// Stands in for the platform's data tree: the members the libraries use (keys under a node, renaming a key, live children).
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class DataItem
    {
        /// <summary>The keys of the children of the node under the key (this node for null).</summary>
        public bool getKeyList(ref object[] keys, DataKey under)
        {
            DataItem node = under == null ? this : Find(under);
            keys = node == null ? new object[0] : node._Children.Select(c => c.Key).ToArray();
            return keys.Length > 0;
        }

        public bool HasItem(DataKey key) => Find(key) != null;

        /// <summary>Gives the node under the key a new last key; its tree stays as it was.</summary>
        public void SetKey(DataKey key, string newLastKey)
        {
            object[] path = Path(key);
            if (path.Length == 0)
            {
                return;
            }
            DataItem parent = Find(path.Take(path.Length - 1).ToArray());
            if (parent == null)
            {
                return;
            }
            int i = parent.IndexOf(path[path.Length - 1]);
            if (i < 0)
            {
                return;
            }
            DataItem node = parent._Children[i].Value;
            int existing = parent.IndexOf(newLastKey);
            if (existing >= 0 && existing != i)
            {
                parent._Children.RemoveAt(existing);
                if (existing < i)
                {
                    i--;
                }
            }
            parent._Children[i] = new KeyValuePair<object, DataItem>(newLastKey, node);
        }

        /// <summary>Puts the node itself (no copy) under the key, replacing what was there.</summary>
        internal void AttachChild(object key, DataItem node)
        {
            int i = IndexOf(key);
            if (i < 0)
            {
                _Children.Add(new KeyValuePair<object, DataItem>(key, node));
            }
            else
            {
                _Children[i] = new KeyValuePair<object, DataItem>(key, node);
            }
        }

        /// <summary>Takes the child node (by identity) out of this node.</summary>
        internal bool DetachChild(DataItem node)
        {
            int i = _Children.FindIndex(c => ReferenceEquals(c.Value, node));
            if (i < 0)
            {
                return false;
            }
            _Children.RemoveAt(i);
            return true;
        }

        /// <summary>The key of the child node (by identity), or null.</summary>
        internal object KeyOfChild(DataItem node)
        {
            foreach (var child in _Children)
            {
                if (ReferenceEquals(child.Value, node))
                {
                    return child.Key;
                }
            }
            return null;
        }

        /// <summary>The live node under the key, created (empty) when missing.</summary>
        internal DataItem FindOrAdd(object key) => FindOrCreate(Path(key));
    }
}
