// Stands in for the platform's access to the drawing's dictionaries by entity name: dictionaries, records (XRecords), their paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>What the platform knows of a dictionary or record of a drawing: its name and kind.</summary>
        internal sealed class DictEntry
        {
            internal Ename Id;
            internal bool IsDictionary;
            internal DataItem Node;
            internal DataItem Root;
        }

        /// <summary>Names of dictionary entries are taken from their own range, apart from the host's object ids.</summary>
        private static long _NextDictId = 1L << 40;

        private static readonly ConditionalWeakTable<DataItem, DictEntry> _EntryOfNode = new ConditionalWeakTable<DataItem, DictEntry>();
        private static readonly Dictionary<long, DictEntry> _EntryOfId = new Dictionary<long, DictEntry>();

        /// <summary>The root element of a path that <see cref="objDictPath"/> gives: the named-objects dictionary.</summary>
        public const string NamedObjectsRoot = "*NOD*";

        internal static DictEntry EntryOf(DataItem root, DataItem node, bool isDictionary)
        {
            DictEntry entry;
            if (!_EntryOfNode.TryGetValue(node, out entry))
            {
                entry = new DictEntry { Id = new Ename(++_NextDictId), IsDictionary = isDictionary, Node = node, Root = root };
                _EntryOfNode.Add(node, entry);
                _EntryOfId[entry.Id.e0] = entry;
            }
            return entry;
        }

        internal static DictEntry EntryOf(Ename en)
        {
            DictEntry entry;
            return en != null && _EntryOfId.TryGetValue(en.e0, out entry) ? entry : null;
        }

        /// <summary>The dictionary or record under the path from the named-objects dictionary; with add, missing dictionaries (and the record) are created.</summary>
        private static DictEntry Walk(string[] path, bool add, bool lastIsRecord)
        {
            DataItem root = DrawingDictionaries();
            DataItem node = root;
            if (path == null || path.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < path.Length; i++)
            {
                DataItem child = node.Find(new object[] { path[i] });
                bool record = lastIsRecord && i == path.Length - 1;
                if (child == null)
                {
                    if (!add)
                    {
                        return null;
                    }
                    child = new DataItem();
                    node.AttachChild(path[i], child);
                    EntryOf(root, child, !record);
                }
                else
                {
                    DictEntry known = EntryOf(root, child, !record);
                    if (i < path.Length - 1 && !known.IsDictionary)
                    {
                        return null;
                    }
                }
                node = child;
            }
            DictEntry last = EntryOf(root, node, !lastIsRecord);
            return last.IsDictionary == !lastIsRecord ? last : null;
        }

        /// <summary>Gets (or with add creates) the record under the path; false when there is none.</summary>
        public static bool dictXRec(ref Ename en, string[] path, bool add = false)
        {
            DictEntry entry = Walk(path, add, true);
            en = entry?.Id;
            return entry != null;
        }

        /// <summary>Gets (or with add creates) the dictionary under the path; null when there is none.</summary>
        public static Ename dictObj(string[] path, bool add)
        {
            return Walk(path, add, false)?.Id;
        }

        /// <summary>The path of the entry from the named-objects dictionary: the root element first, then "CPL_OBJ", ...</summary>
        public static bool objDictPath(Ename en, ref string[] path)
        {
            DictEntry entry = EntryOf(en);
            if (entry == null)
            {
                return false;
            }
            var keys = new List<string>();
            if (!PathTo(entry.Root, entry.Node, keys))
            {
                return false;
            }
            keys.Insert(0, NamedObjectsRoot);
            path = keys.ToArray();
            return true;
        }

        private static bool PathTo(DataItem node, DataItem wanted, List<string> keys)
        {
            if (ReferenceEquals(node, wanted))
            {
                return true;
            }
            foreach (var child in node.Children.ToList())
            {
                DictEntry entry;
                if (!_EntryOfNode.TryGetValue(child.Value, out entry))
                {
                    continue;
                }
                keys.Add(Convert.ToString(child.Key));
                if (PathTo(child.Value, wanted, keys))
                {
                    return true;
                }
                keys.RemoveAt(keys.Count - 1);
            }
            return false;
        }

        /// <summary>The parent dictionary node of the entry, or null.</summary>
        private static DataItem ParentOf(DictEntry entry)
        {
            string[] path = null;
            if (!objDictPath(entry.Id, ref path) || path.Length < 2)
            {
                return null;
            }
            return entry.Root.Find(path.Skip(1).Take(path.Length - 2).Cast<object>().ToArray());
        }

        /// <summary>Moves the entry (with its key) into the dictionary under the path from the named-objects dictionary.</summary>
        public static bool objDictPathSet(Ename en, string[] dictPath)
        {
            DictEntry entry = EntryOf(en);
            if (entry == null)
            {
                return false;
            }
            DictEntry target = Walk(dictPath, true, false);
            DataItem parent = ParentOf(entry);
            if (target == null || parent == null)
            {
                return false;
            }
            object key = parent.KeyOfChild(entry.Node);
            if (ReferenceEquals(parent, target.Node))
            {
                return true;
            }
            parent.DetachChild(entry.Node);
            target.Node.AttachChild(key, entry.Node);
            return true;
        }

        /// <summary>The entry names of the dictionary (not its own header ""); sub-dictionaries only with the flag.</summary>
        public static List<string> dictDir(Ename dict, bool withDictionaries)
        {
            var names = new List<string>();
            DictEntry entry = EntryOf(dict);
            if (entry == null || !entry.IsDictionary)
            {
                return names;
            }
            foreach (var child in entry.Node.Children)
            {
                string key = Convert.ToString(child.Key);
                if (key.Length == 0)
                {
                    continue;
                }
                DictEntry sub = EntryOf(entry.Root, child.Value, false);
                if (!sub.IsDictionary || withDictionaries)
                {
                    names.Add(key);
                }
            }
            return names;
        }

        /// <summary>The key of the entry in its dictionary, or null.</summary>
        internal static string dictKey(Ename en)
        {
            DictEntry entry = EntryOf(en);
            DataItem parent = entry == null ? null : ParentOf(entry);
            return parent == null ? null : Convert.ToString(parent.KeyOfChild(entry.Node));
        }

        /// <summary>Gives the entry a new key in its dictionary.</summary>
        internal static bool dictRename(Ename en, string newKey)
        {
            DictEntry entry = EntryOf(en);
            DataItem parent = entry == null ? null : ParentOf(entry);
            if (parent == null)
            {
                return false;
            }
            object oldKey = parent.KeyOfChild(entry.Node);
            parent.SetKey(new DataKey(new object[] { oldKey }), newKey);
            return true;
        }

        /// <summary>Takes the entry out of its dictionary.</summary>
        internal static bool dictRemove(Ename en)
        {
            DictEntry entry = EntryOf(en);
            DataItem parent = entry == null ? null : ParentOf(entry);
            return parent != null && parent.DetachChild(entry.Node);
        }

        /// <summary>The entries (dictionaries or records) in the dictionary, with their keys.</summary>
        internal static List<KeyValuePair<string, DictEntry>> dictEntries(Ename dict)
        {
            var list = new List<KeyValuePair<string, DictEntry>>();
            DictEntry entry = EntryOf(dict);
            if (entry == null || !entry.IsDictionary)
            {
                return list;
            }
            foreach (var child in entry.Node.Children.ToList())
            {
                string key = Convert.ToString(child.Key);
                if (key.Length > 0)
                {
                    list.Add(new KeyValuePair<string, DictEntry>(key, EntryOf(entry.Root, child.Value, false)));
                }
            }
            return list;
        }
    }
}
