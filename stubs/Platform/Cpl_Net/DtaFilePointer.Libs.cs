// Stands in for the platform's data pointer: reads and writes one data tree (configuration path, drawing dictionary entry, object data, data tree).
using System;

namespace Cpl_Net
{
    public partial class DtaFilePointer : IDisposable
    {
        public const int kRead = 0;
        public const int kReadWrite = 1;

        private DataItem _Data;
        private readonly object[] _ConfigPath;
        private readonly Main.DictEntry _Dictionary;

        private DtaFilePointer(DataItem data, object[] configPath, Main.DictEntry dictionary)
        {
            _Data = data;
            _ConfigPath = configPath;
            _Dictionary = dictionary;
        }

        /// <summary>
        /// Opens the data of the source: an entity name (a drawing dictionary's own record, a drawing record, or an
        /// object's data), a configuration path (string[], object[], DataKey) or a data tree itself.
        /// </summary>
        public static DtaFilePointer open(DtaType type, int mode, object source)
        {
            switch (source)
            {
                case Ename en:
                    Main.DictEntry entry = Main.EntryOf(en);
                    if (entry == null)
                    {
                        return new DtaFilePointer(Main.ObjectData(en), null, null);
                    }
                    if (!entry.IsDictionary)
                    {
                        return new DtaFilePointer(entry.Node, null, null);
                    }
                    var view = new DataItem();
                    DataItem header = entry.Node.Find(new object[] { "" });
                    if (header != null)
                    {
                        view.set(new object[] { "" }, header);
                    }
                    return new DtaFilePointer(view, null, entry);
                case DataItem data:
                    return new DtaFilePointer(data, null, null);
                case null:
                    return new DtaFilePointer(new DataItem(), null, null);
                case string id when Main.libRefp(id) || Main.ateRefp(id):
                    object[] entryPath = Main.RefPath(id, true);
                    return new DtaFilePointer(Main.cfgNode(entryPath), entryPath, null);
                default:
                    object[] path = DataItem.Path(source);
                    return new DtaFilePointer(Main.cfgNode(path), path, null);
            }
        }

        /// <summary>The data, created in the configuration on the first write.</summary>
        private DataItem Target(bool create)
        {
            if (_Data == null && create && _ConfigPath != null)
            {
                _Data = Main.cfgNodeAdd(_ConfigPath);
            }
            return _Data;
        }

        /// <summary>A copy of the data under the key (the whole data for null), or null.</summary>
        public DataItem get(object key) => Target(false)?.get(key);

        public DataItem get(int index, string key) => get(new object[] { index, key });

        /// <summary>Reads the value under the key; a missing key leaves the value and gives false.</summary>
        public bool get<T>(object key, ref T value)
        {
            DataItem data = Target(false);
            return data != null && data.get(key, ref value);
        }

        /// <summary>Writes the value (a copy of a data tree) under the key; null removes it.</summary>
        public void set(object key, object value)
        {
            Target(true)?.set(key, value);
            Commit();
        }

        public void SetValue(DataKey key, object value) => set(key, value);

        /// <summary>The keys under the key (the top for null).</summary>
        public bool dir(DataKey key, ref object[] keys)
        {
            DataItem data = Target(false);
            if (data == null)
            {
                keys = new object[0];
                return false;
            }
            return data.getKeyList(ref keys, key);
        }

        /// <summary>A dictionary's own record goes back to the dictionary.</summary>
        private void Commit()
        {
            if (_Dictionary == null)
            {
                return;
            }
            DataItem header = _Data.Find(new object[] { "" });
            if (header == null)
            {
                _Dictionary.Node.remove(new object[] { "" });
            }
            else
            {
                _Dictionary.Node.AttachChild("", header.Clone());
            }
        }

        public void Dispose()
        {
        }
    }

}
