// Stands in for the platform's data tree: keyed nodes with values, the form of the configuration and of object data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cpl_Net
{
    public enum MergeMode
    {
        kKeepValue = 0,
        kOverwriteValue = 1,
    }

    /// <summary>A key of one or more parts; a string converts to a one-part key.</summary>
    public partial class DataKey
    {
        private readonly object[] _Parts;

        public DataKey(params object[] parts)
        {
            _Parts = DataItem.Path(parts);
        }

        public object[] Parts => _Parts;

        public static implicit operator DataKey(string key) => new DataKey(key);

        public override string ToString() => string.Join(",", _Parts.Select(p => Convert.ToString(p, CultureInfo.InvariantCulture)));

        public override bool Equals(object obj) => obj is DataKey other && _Parts.SequenceEqual(other._Parts);

        public override int GetHashCode() => ToString().GetHashCode();
    }

    /// <summary>
    /// A node of the data tree: an optional value and ordered children under keys (strings or numbers).
    /// Keys of several parts walk down the tree.
    /// </summary>
    public partial class DataItem
    {
        private readonly List<KeyValuePair<object, DataItem>> _Children = new List<KeyValuePair<object, DataItem>>();

        public DataItem()
        {
        }

        public DataItem(object value)
        {
            Value = value;
        }

        /// <summary>The node's own value; null for a pure folder node.</summary>
        public object Value { get; set; }

        public int Count => _Children.Count;

        public IEnumerable<KeyValuePair<object, DataItem>> Children => _Children;

        /// <summary>Flattens a key (string, number, DataKey, array of these) into its parts.</summary>
        public static object[] Path(object key)
        {
            var parts = new List<object>();
            AddParts(parts, key);
            return parts.ToArray();
        }

        private static void AddParts(List<object> parts, object key)
        {
            switch (key)
            {
                case null:
                    return;
                case DataKey dk:
                    parts.AddRange(dk.Parts);
                    return;
                case string s:
                    parts.Add(s);
                    return;
                case Ename e:
                    parts.Add(e);
                    return;
                case System.Collections.IEnumerable list:
                    foreach (object o in list)
                    {
                        AddParts(parts, o);
                    }
                    return;
                case short _:
                case int _:
                case long _:
                case byte _:
                    parts.Add(Convert.ToInt32(key, CultureInfo.InvariantCulture));
                    return;
                default:
                    parts.Add(Convert.ToString(key, CultureInfo.InvariantCulture));
                    return;
            }
        }

        private int IndexOf(object part)
        {
            for (int i = 0; i < _Children.Count; i++)
            {
                if (Equals(_Children[i].Key, part))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The node under the key itself (no copy), or null.</summary>
        public DataItem Find(object key)
        {
            DataItem node = this;
            foreach (object part in Path(key))
            {
                int i = node.IndexOf(part);
                if (i < 0)
                {
                    return null;
                }
                node = node._Children[i].Value;
            }
            return node;
        }

        private DataItem FindOrCreate(object[] path)
        {
            DataItem node = this;
            foreach (object part in path)
            {
                int i = node.IndexOf(part);
                if (i < 0)
                {
                    var child = new DataItem();
                    node._Children.Add(new KeyValuePair<object, DataItem>(part, child));
                    node = child;
                }
                else
                {
                    node = node._Children[i].Value;
                }
            }
            return node;
        }

        /// <summary>A copy of the node under the key, or null when there is none.</summary>
        public DataItem get(object key) => Find(key)?.Clone();

        /// <summary>A copy of this node.</summary>
        public DataItem get() => Clone();

        /// <summary>Reads the value under the key; a missing key leaves the value as it was.</summary>
        public bool get<T>(object key, ref T value)
        {
            DataItem node = Find(key);
            if (node == null)
            {
                return false;
            }
            object converted;
            if (!TryConvert(node, typeof(T), out converted))
            {
                return false;
            }
            value = (T)converted;
            return true;
        }

        /// <summary>Sets the value under the key: null removes the key, a DataItem puts a copy of its tree.</summary>
        public void set(object key, object value)
        {
            object[] path = Path(key);
            if (value == null)
            {
                remove(path);
                return;
            }
            if (path.Length == 0)
            {
                Assign(this, value);
                return;
            }
            DataItem parent = FindOrCreate(path.Take(path.Length - 1).ToArray());
            object last = path[path.Length - 1];
            int i = parent.IndexOf(last);
            var node = new DataItem();
            Assign(node, value);
            if (i < 0)
            {
                parent._Children.Add(new KeyValuePair<object, DataItem>(last, node));
            }
            else
            {
                parent._Children[i] = new KeyValuePair<object, DataItem>(last, node);
            }
        }

        private static void Assign(DataItem node, object value)
        {
            node._Children.Clear();
            if (value is DataItem di)
            {
                DataItem copy = di.Clone();
                node.Value = copy.Value;
                node._Children.AddRange(copy._Children);
            }
            else
            {
                node.Value = value;
            }
        }

        public bool remove(object key)
        {
            object[] path = Path(key);
            if (path.Length == 0)
            {
                bool had = Value != null || _Children.Count > 0;
                Value = null;
                _Children.Clear();
                return had;
            }
            DataItem parent = Find(path.Take(path.Length - 1).ToArray());
            if (parent == null)
            {
                return false;
            }
            int i = parent.IndexOf(path[path.Length - 1]);
            if (i < 0)
            {
                return false;
            }
            parent._Children.RemoveAt(i);
            return true;
        }

        /// <summary>The keys of the children, in order.</summary>
        public bool getKeyList(ref object[] keys)
        {
            keys = _Children.Select(c => c.Key).ToArray();
            return keys.Length > 0;
        }

        public bool getKeyList(ref string[] keys)
        {
            keys = _Children.Select(c => Convert.ToString(c.Key, CultureInfo.InvariantCulture)).ToArray();
            return keys.Length > 0;
        }

        public bool getKeyList(ref DataKey[] keys)
        {
            keys = _Children.Select(c => new DataKey(c.Key)).ToArray();
            return keys.Length > 0;
        }

        /// <summary>Copies the other tree into this one; existing values are replaced only when the mode says so.</summary>
        public void mergeFrom(DataItem other, MergeMode mode)
        {
            if (other == null)
            {
                return;
            }
            if (other.Value != null && (Value == null || mode == MergeMode.kOverwriteValue))
            {
                Value = other.Value;
            }
            foreach (var child in other._Children)
            {
                int i = IndexOf(child.Key);
                if (i < 0)
                {
                    _Children.Add(new KeyValuePair<object, DataItem>(child.Key, child.Value.Clone()));
                }
                else
                {
                    _Children[i].Value.mergeFrom(child.Value, mode);
                }
            }
        }

        public DataItem Clone()
        {
            var copy = new DataItem(Value is Array a ? a.Clone() : Value);
            foreach (var child in _Children)
            {
                copy._Children.Add(new KeyValuePair<object, DataItem>(child.Key, child.Value.Clone()));
            }
            return copy;
        }

        public bool isEmpty() => Value == null && _Children.Count == 0;

        /// <summary>Converts a node's value to the type a reader asks for.</summary>
        internal static bool TryConvert(DataItem node, Type type, out object result)
        {
            result = null;
            if (type == typeof(DataItem) || type == typeof(object) && node.Value == null)
            {
                result = node.Clone();
                return true;
            }
            object value = node.Value;
            if (value == null)
            {
                return false;
            }
            if (type.IsInstanceOfType(value))
            {
                result = value is Array a ? a.Clone() : value;
                return true;
            }
            try
            {
                if (type == typeof(string))
                {
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type.IsEnum)
                {
                    result = value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (type.IsArray && value is Array source)
                {
                    Type element = type.GetElementType();
                    Array target = Array.CreateInstance(element, source.Length);
                    for (int i = 0; i < source.Length; i++)
                    {
                        object item;
                        if (!TryConvert(new DataItem(source.GetValue(i)), element, out item))
                        {
                            return false;
                        }
                        target.SetValue(item, i);
                    }
                    result = target;
                    return true;
                }
                if (type == typeof(Ename) && (value is long || value is int))
                {
                    result = new Ename(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            return false;
        }
    }
}
