// Stands in for the platform's library functions: entry keys and ids, library files (libLoad / d_bwrite), import into and export from the drawing, purge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>Type of folder entries in keys and ids.</summary>
        public const string LibFolderType = "FOLDER";

        /// <summary>Configuration root of the catalogue's content (same layout as a library file).</summary>
        public const string CatalogueRoot = "*ATE*";

        private static int _Owrite;

        /// <summary>Answers of the overwrite question (<see cref="dlgQuestionAll"/>), queued by a test or the host console.</summary>
        public static readonly Queue<int> QuestionAnswers = new Queue<int>();

        /// <summary>The text of the last overwrite question.</summary>
        public static string LastQuestion { get; private set; }

        #region Configuration

        public static bool CfgHasItem(DataKey key) => _Config.HasItem(key);

        public static void CfgSetKey(DataKey key, string newLastKey) => _Config.SetKey(key, newLastKey);

        /// <summary>The live configuration node under the path (no copy), or null.</summary>
        internal static DataItem cfgNode(object path) => _Config.Find(path);

        internal static DataItem cfgNodeAdd(object path) => _Config.FindOrAdd(path);

        #endregion

        #region Keys and ids

        /// <summary>The key of an entry: its type and its name.</summary>
        public static string strLib(string type, string name) => type + ":" + name;

        /// <summary>The name in an entry's key.</summary>
        public static string strLibName(string key)
        {
            if (key == null)
            {
                return null;
            }
            int i = key.IndexOf(':');
            return i < 0 ? key : key.Substring(i + 1);
        }

        /// <summary>The type in an entry's key, or null.</summary>
        public static string strLibType(string key)
        {
            int i = key == null ? -1 : key.IndexOf(':');
            return i < 0 ? null : key.Substring(0, i);
        }

        /// <summary>The label of an object's general data: its LABEL, else the default.</summary>
        public static string objLabel(DataItem gen, string dflt)
        {
            string label = null;
            return gen != null && gen.get("LABEL", ref label) && !string.IsNullOrEmpty(label) ? label : dflt;
        }

        /// <summary>Splits an id "PREFIX@type@A\B\name" into its type and names.</summary>
        internal static bool SplitRef(string id, string prefix, out string type, out string[] names)
        {
            type = null;
            names = new string[0];
            if (id == null || !id.StartsWith(prefix + "@", StringComparison.Ordinal))
            {
                return false;
            }
            string rest = id.Substring(prefix.Length + 1);
            int at = rest.IndexOf('@');
            if (at < 0)
            {
                return false;
            }
            type = rest.Substring(0, at);
            string path = rest.Substring(at + 1);
            names = path.Length == 0 ? new string[0] : path.Split('\\');
            return true;
        }

        /// <summary>The keys of an id's names: folders, then (for a leaf) the entry of the type.</summary>
        internal static string[] RefKeys(string type, string[] names, bool isLeaf)
        {
            var keys = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                keys[i] = isLeaf && i == names.Length - 1 ? strLib(type, names[i]) : strLib(LibFolderType, names[i]);
            }
            return keys;
        }

        /// <summary>The configuration path of a library id: "*OBJ_LIB*", type, "LIB", then the keys.</summary>
        public static bool libPath(string id, ref string[] path, bool isLeaf)
        {
            string type;
            string[] names;
            if (!SplitRef(id, "LIB", out type, out names))
            {
                return false;
            }
            path = new[] { "*OBJ_LIB*", type, "LIB" }.Concat(RefKeys(type, names, isLeaf)).ToArray();
            return true;
        }

        /// <summary>The library id of the keys below "LIB".</summary>
        public static string libRef(string type, string[] keys)
        {
            return "LIB@" + type + "@" + string.Join("\\", keys.Select(strLibName));
        }

        public static bool libRefp(string id) => id != null && id.StartsWith("LIB@", StringComparison.Ordinal);

        /// <summary>The configuration path of a catalogue id: the catalogue root, then the keys.</summary>
        public static bool atePath(string id, out string[] path, bool isLeaf = true)
        {
            string type;
            string[] names;
            path = new string[0];
            if (!SplitRef(id, "ATE", out type, out names))
            {
                return false;
            }
            path = new[] { CatalogueRoot }.Concat(RefKeys(type, names, isLeaf)).ToArray();
            return true;
        }

        public static string ateRef(string type, string[] parts) => "ATE@" + type + "@" + string.Join("\\", parts);

        public static bool ateRefp(string id) => id != null && id.StartsWith("ATE@", StringComparison.Ordinal);

        /// <summary>The configuration path of a library or catalogue id.</summary>
        internal static string[] RefPath(string id, bool isLeaf)
        {
            string[] path = null;
            if (libRefp(id))
            {
                return libPath(id, ref path, isLeaf) ? path : null;
            }
            return atePath(id, out path, isLeaf) ? path : null;
        }

        #endregion

        #region Overwrite question

        public static void libOwriteSet(int mode)
        {
            _Owrite = mode;
        }

        public static int libOwriteGet() => _Owrite;

        /// <summary>Asks whether to overwrite (0 no, 1 yes, 2 yes to all); the answer is the next queued one, else no.</summary>
        public static int dlgQuestionAll(string text, IntPtr owner)
        {
            LastQuestion = text;
            return QuestionAnswers.Count > 0 ? QuestionAnswers.Dequeue() : 0;
        }

        /// <summary>Whether an existing entry is replaced, by the overwrite mode (1 yes, 2 all, 3 bad entries only, 0 ask).</summary>
        private static bool ShouldOverwrite(string name, DataItem existing, IntPtr owner)
        {
            switch (_Owrite)
            {
                case 1:
                case 2:
                    return true;
                case 3:
                    return existing == null || existing.isEmpty();
                default:
                    int answer = dlgQuestionAll(name, owner);
                    if (answer == 2)
                    {
                        _Owrite = 2;
                    }
                    return answer == 1 || answer == 2;
            }
        }

        #endregion

        #region Library files

        /// <summary>Reads a library file into the configuration: for each type, its folders and its entries under "*OBJ_LIB*/type/LIB".</summary>
        public static bool libLoad(string file, string[] libTypes)
        {
            DataItem data = d_bread(file);
            if (data == null)
            {
                return false;
            }
            foreach (string type in libTypes)
            {
                var lib = new DataItem();
                CopyOfType(data, lib, type);
                cfgSet(new[] { "*OBJ_LIB*", type, "LIB" }, lib);
            }
            return true;
        }

        /// <summary>Copies the folders (with their records) and the entries of the type.</summary>
        private static void CopyOfType(DataItem source, DataItem target, string type)
        {
            foreach (var child in source.Children)
            {
                string key = Convert.ToString(child.Key, CultureInfo.InvariantCulture);
                string keyType = strLibType(key);
                if (keyType == LibFolderType)
                {
                    DataItem folder = target.FindOrAdd(new object[] { key });
                    DataItem record = child.Value.Find(new object[] { "" });
                    if (record != null)
                    {
                        folder.set(new object[] { "" }, record);
                    }
                    CopyOfType(child.Value, folder, type);
                }
                else if (keyType == type)
                {
                    target.set(new object[] { key }, child.Value);
                }
            }
        }

        /// <summary>Writes the data tree to a file in the plain format <see cref="d_bread"/> reads.</summary>
        public static bool d_bwrite(string unused, string file, DataItem data)
        {
            if (data == null || string.IsNullOrEmpty(file))
            {
                return false;
            }
            var text = new StringBuilder();
            text.Append("DATAITEM 1\n");
            try
            {
                text.Append("ROOT\t").Append(EncodeValue(data.Value)).Append('\n');
                WriteChildren(text, data, 0);
            }
            catch (NotSupportedException)
            {
                return false;
            }
            File.WriteAllText(file, text.ToString(), new UTF8Encoding(false));
            return true;
        }

        private static void WriteChildren(StringBuilder text, DataItem node, int depth)
        {
            foreach (var child in node.Children)
            {
                text.Append(depth.ToString(CultureInfo.InvariantCulture)).Append('\t')
                    .Append(EncodeKey(child.Key)).Append('\t')
                    .Append(EncodeValue(child.Value.Value)).Append('\n');
                WriteChildren(text, child.Value, depth + 1);
            }
        }

        /// <summary>Reads a file written by <see cref="d_bwrite"/>; null when it is missing or not in that format.</summary>
        public static DataItem d_bread(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }
            string[] lines = File.ReadAllText(file, Encoding.UTF8).Split('\n');
            if (lines.Length < 2 || lines[0] != "DATAITEM 1" || !lines[1].StartsWith("ROOT\t", StringComparison.Ordinal))
            {
                return null;
            }
            var root = new DataItem(DecodeValue(lines[1].Substring(5)));
            var stack = new List<DataItem> { root };
            for (int i = 2; i < lines.Length; i++)
            {
                if (lines[i].Length == 0)
                {
                    continue;
                }
                string[] parts = lines[i].Split('\t');
                if (parts.Length != 3)
                {
                    return null;
                }
                int depth = int.Parse(parts[0], CultureInfo.InvariantCulture);
                if (depth + 1 > stack.Count)
                {
                    return null;
                }
                var node = new DataItem(DecodeValue(parts[2]));
                stack[depth].AttachChild(DecodeKey(parts[1]), node);
                stack.RemoveRange(depth + 1, stack.Count - depth - 1);
                stack.Add(node);
            }
            return root;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r").Replace(",", "\\c");
        }

        private static string Unescape(string s)
        {
            var text = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length)
                {
                    text.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                text.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'c' ? ',' : c);
            }
            return text.ToString();
        }

        private static string EncodeKey(object key)
        {
            if (key is int i)
            {
                return "i:" + i.ToString(CultureInfo.InvariantCulture);
            }
            if (key is Ename e)
            {
                return "e:" + e.e0.ToString(CultureInfo.InvariantCulture);
            }
            return "s:" + Escape(Convert.ToString(key, CultureInfo.InvariantCulture));
        }

        private static object DecodeKey(string text)
        {
            string body = text.Substring(2);
            switch (text[0])
            {
                case 'i':
                    return int.Parse(body, CultureInfo.InvariantCulture);
                case 'e':
                    return new Ename(long.Parse(body, CultureInfo.InvariantCulture));
                default:
                    return Unescape(body);
            }
        }

        private static string EncodeValue(object value)
        {
            switch (value)
            {
                case null:
                    return "-";
                case Array array:
                    string code = ScalarCode(array.GetType().GetElementType());
                    var items = new List<string>();
                    foreach (object item in array)
                    {
                        items.Add(Escape(EncodeValue(item)));
                    }
                    return "A" + code + ":" + string.Join(",", items);
                default:
                    string scalar = ScalarCode(value.GetType());
                    return scalar + ":" + EncodeScalar(value);
            }
        }

        private static string ScalarCode(Type type)
        {
            if (type == typeof(string)) return "s";
            if (type == typeof(int)) return "i";
            if (type == typeof(short)) return "h";
            if (type == typeof(long)) return "l";
            if (type == typeof(double)) return "d";
            if (type == typeof(bool)) return "b";
            if (type == typeof(DateTime)) return "t";
            if (type == typeof(Ename)) return "e";
            if (type == typeof(object)) return "o";
            throw new NotSupportedException("no file form for " + type.Name);
        }

        private static string EncodeScalar(object value)
        {
            switch (value)
            {
                case string s:
                    return Escape(s);
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case bool b:
                    return b ? "1" : "0";
                case DateTime t:
                    return t.Ticks.ToString(CultureInfo.InvariantCulture) + "/" + ((int)t.Kind).ToString(CultureInfo.InvariantCulture);
                case Ename e:
                    return e.e0.ToString(CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object DecodeValue(string text)
        {
            if (text == "-")
            {
                return null;
            }
            if (text[0] == 'A')
            {
                int colon = text.IndexOf(':');
                string code = text.Substring(1, colon - 1);
                string body = text.Substring(colon + 1);
                string[] items = body.Length == 0 ? new string[0] : body.Split(',');
                Type element = code == "o" ? typeof(object) : DecodeScalar(code, null).GetType();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(DecodeValue(Unescape(items[i])), i);
                }
                return array;
            }
            int sep = text.IndexOf(':');
            return DecodeScalar(text.Substring(0, sep), text.Substring(sep + 1));
        }

        /// <summary>The scalar of the code; with a null body, a sample of the code's type.</summary>
        private static object DecodeScalar(string code, string body)
        {
            switch (code)
            {
                case "s":
                    return body == null ? string.Empty : Unescape(body);
                case "i":
                    return body == null ? 0 : int.Parse(body, CultureInfo.InvariantCulture);
                case "h":
                    return body == null ? (short)0 : short.Parse(body, CultureInfo.InvariantCulture);
                case "l":
                    return body == null ? 0L : long.Parse(body, CultureInfo.InvariantCulture);
                case "d":
                    return body == null ? 0.0 : double.Parse(body, CultureInfo.InvariantCulture);
                case "b":
                    return body == "1";
                case "t":
                    if (body == null)
                    {
                        return DateTime.MinValue;
                    }
                    string[] parts = body.Split('/');
                    return new DateTime(long.Parse(parts[0], CultureInfo.InvariantCulture), (DateTimeKind)int.Parse(parts[1], CultureInfo.InvariantCulture));
                case "e":
                    return body == null ? new Ename() : new Ename(long.Parse(body, CultureInfo.InvariantCulture));
                default:
                    return body;
            }
        }

        #endregion

        #region Import into and export from the drawing

        /// <summary>The drawing's container of library definitions.</summary>
        public const string DrawingLibraryDict = "CPL_OBJ";

        /// <summary>
        /// Copies the library or catalogue entry (and the entries its ""/REF list names) into the working drawing under
        /// CPL_OBJ, with its folders; records the new record under the entry's "LIB@" id in newDefs.
        /// </summary>
        public static bool lib_obj_import(string libType, string sourceId, DataItem newDefs, IntPtr hwnd)
        {
            bool ate = ateRefp(sourceId);
            string type;
            string[] names;
            if (!SplitRef(sourceId, ate ? "ATE" : "LIB", out type, out names) || names.Length == 0)
            {
                return false;
            }
            string libId = ate ? "LIB" + sourceId.Substring(3) : sourceId;
            Ename done = null;
            if (newDefs.get(new object[] { libId }, ref done))
            {
                return true;
            }
            string[] sourcePath = RefPath(sourceId, true);
            DataItem data = sourcePath == null ? null : _Config.Find(sourcePath);
            if (data == null)
            {
                return false;
            }
            int prefix = sourcePath.Length - names.Length;
            var dictPath = new List<string> { DrawingLibraryDict };
            for (int i = 0; i < names.Length - 1; i++)
            {
                string key = strLib(LibFolderType, names[i]);
                dictPath.Add(key);
                Ename folder = dictObj(dictPath.ToArray(), true);
                DataItem folderNode = EntryOf(folder).Node;
                if (folderNode.Find(new object[] { "" }) == null)
                {
                    DataItem record = _Config.Find(sourcePath.Take(prefix + i + 1).Concat(new[] { "" }).ToArray());
                    folderNode.set(new object[] { "" }, record ?? FolderRecord(string.Empty));
                }
            }
            dictPath.Add(strLib(type, names[names.Length - 1]));
            Ename en = null;
            bool exists = dictXRec(ref en, dictPath.ToArray(), false);
            DataItem existing = exists ? EntryOf(en).Node : null;
            newDefs.set(new object[] { libId }, exists ? en : null);
            if (!exists || ShouldOverwrite(names[names.Length - 1], existing, hwnd))
            {
                dictXRec(ref en, dictPath.ToArray(), true);
                newDefs.set(new object[] { libId }, en);
                DataItem copy = data.Clone();
                string[] refs = null;
                if (copy.get(new object[] { "", "REF" }, ref refs))
                {
                    var targets = new List<Ename>();
                    foreach (string reference in refs)
                    {
                        string refType;
                        string[] refNames;
                        SplitRef(reference, ate ? "ATE" : "LIB", out refType, out refNames);
                        lib_obj_import(refType, reference, newDefs, hwnd);
                        Ename target = null;
                        if (newDefs.get(new object[] { ate ? "LIB" + reference.Substring(3) : reference }, ref target))
                        {
                            targets.Add(target);
                        }
                    }
                    copy.set(new object[] { "", "REF" }, targets.ToArray());
                }
                EntryOf(en).Node.set(new object[0], copy);
                lobjMapAdd(en);
            }
            return true;
        }

        /// <summary>
        /// Copies the drawing's record (and the records its ""/REF list names) into the active library under
        /// "*OBJ_LIB*/type/LIB", with its folders; idMap gets "LIB@…" → record and record → "LIB@…".
        /// </summary>
        public static bool lib_obj_export(string libType, Ename id, DataItem idMap, IntPtr hwnd)
        {
            DictEntry entry = EntryOf(id);
            string[] path = null;
            if (entry == null || entry.IsDictionary || !objDictPath(id, ref path) || path.Length < 3 || path[1] != DrawingLibraryDict)
            {
                return false;
            }
            string done = null;
            if (idMap.get(new object[] { id }, ref done))
            {
                return true;
            }
            string[] folders = path.Skip(2).Take(path.Length - 3).ToArray();
            string leafKey = strLib(libType, strLibName(path[path.Length - 1]));
            var basePath = new List<string> { "*OBJ_LIB*", libType, "LIB" };
            for (int i = 0; i < folders.Length; i++)
            {
                basePath.Add(folders[i]);
                string[] recordPath = basePath.Concat(new[] { "" }).ToArray();
                if (_Config.Find(recordPath) == null)
                {
                    Ename folder = dictObj(path.Skip(1).Take(2 + i).ToArray(), false);
                    DataItem record = folder == null ? null : EntryOf(folder).Node.Find(new object[] { "" });
                    _Config.set(recordPath, record ?? FolderRecord(string.Empty));
                }
            }
            string[] target = basePath.Concat(new[] { leafKey }).ToArray();
            string libId = libRef(libType, folders.Concat(new[] { leafKey }).ToArray());
            idMap.set(new object[] { libId }, id);
            idMap.set(new object[] { id }, libId);
            DataItem existing = _Config.Find(target);
            if (existing == null || ShouldOverwrite(strLibName(leafKey), existing, hwnd))
            {
                DataItem copy = entry.Node.Clone();
                Ename[] refs = null;
                if (copy.get(new object[] { "", "REF" }, ref refs))
                {
                    var ids = new List<string>();
                    foreach (Ename reference in refs)
                    {
                        string refType = strLibType(dictKey(reference));
                        if (refType != null && lib_obj_export(refType, reference, idMap, hwnd))
                        {
                            string refId = null;
                            idMap.get(new object[] { reference }, ref refId);
                            ids.Add(refId);
                        }
                    }
                    copy.set(new object[] { "", "REF" }, ids.ToArray());
                }
                _Config.set(target, copy);
            }
            return true;
        }

        /// <summary>A folder's own record.</summary>
        internal static DataItem FolderRecord(string label)
        {
            var record = new DataItem();
            record.set("TYPE", LibFolderType);
            record.set("CREATE", DateTime.UtcNow);
            record.set("CHANGE", DateTime.UtcNow);
            record.set("LABEL", label);
            return record;
        }

        /// <summary>Records in the drawing's xref map (CPL_LOBJ/XREF) the entry as a referrer of each record its ""/REF list names.</summary>
        public static bool lobjMapAdd(Ename en)
        {
            DictEntry entry = EntryOf(en);
            if (entry == null)
            {
                return false;
            }
            Ename map = null;
            dictXRec(ref map, new[] { "CPL_LOBJ", "XREF" }, true);
            Ename[] refs = null;
            if (entry.Node.get(new object[] { "", "REF" }, ref refs))
            {
                foreach (Ename reference in refs)
                {
                    AddReferrer(EntryOf(map).Node, reference, en);
                }
            }
            return true;
        }

        /// <summary>Adds the referrer to the list of referrers the map holds for the key (an xref map: entry to the entries that reference it).</summary>
        internal static void AddReferrer<T>(DataItem map, T key, T referrer)
        {
            T[] referrers = null;
            map.get(new object[] { key }, ref referrers);
            var list = (referrers ?? new T[0]).ToList();
            if (!list.Contains(referrer))
            {
                list.Add(referrer);
            }
            map.set(new object[] { key }, list.ToArray());
        }

        /// <summary>Takes the entry out of the xref map: as a key and as a referrer.</summary>
        internal static void RemoveFromXRefMap<T>(DataItem map, T entry)
        {
            map.set(new object[] { entry }, null);
            foreach (var child in map.Children.ToList())
            {
                T[] referrers = null;
                if (map.get(new object[] { child.Key }, ref referrers) && referrers.Contains(entry))
                {
                    T[] rest = referrers.Where(r => !Equals(r, entry)).ToArray();
                    map.set(new object[] { child.Key }, rest.Length > 0 ? rest : null);
                }
            }
        }

        /// <summary>
        /// Removes the drawing's definitions of the type (all types for null) that no entity uses (CPL_LOBJ/REF) and
        /// no other definition references; gives how many were removed.
        /// </summary>
        public static int lib_dwg_purge(string type = null)
        {
            int removed = 0;
            bool changed = true;
            while (changed)
            {
                changed = false;
                Ename root = dictObj(new[] { DrawingLibraryDict }, false);
                if (root == null)
                {
                    return removed;
                }
                var records = new List<KeyValuePair<string, DictEntry>>();
                CollectRecords(root, records);
                var referenced = new HashSet<Ename>();
                foreach (var record in records)
                {
                    Ename[] refs = null;
                    if (record.Value.Node.get(new object[] { "", "REF" }, ref refs))
                    {
                        referenced.UnionWith(refs.Where(r => !Equals(r, record.Value.Id)));
                    }
                }
                Ename usage = null;
                DataItem used = dictXRec(ref usage, new[] { "CPL_LOBJ", "REF" }, false) ? EntryOf(usage).Node : null;
                foreach (var record in records)
                {
                    if (type != null && strLibType(record.Key) != type)
                    {
                        continue;
                    }
                    Ename[] users = null;
                    bool isUsed = used != null && used.get(new object[] { record.Value.Id }, ref users) && users.Length > 0;
                    if (isUsed || referenced.Contains(record.Value.Id))
                    {
                        continue;
                    }
                    dictRemove(record.Value.Id);
                    Ename map = null;
                    if (dictXRec(ref map, new[] { "CPL_LOBJ", "XREF" }, false))
                    {
                        RemoveFromXRefMap(EntryOf(map).Node, record.Value.Id);
                    }
                    removed++;
                    changed = true;
                }
            }
            return removed;
        }

        private static void CollectRecords(Ename dict, List<KeyValuePair<string, DictEntry>> records)
        {
            foreach (var entry in dictEntries(dict))
            {
                if (entry.Value.IsDictionary)
                {
                    CollectRecords(entry.Value.Id, records);
                }
                else
                {
                    records.Add(entry);
                }
            }
        }

        #endregion

        /// <summary>Reads a value of the application's registry key; here there is no registry, so the value is empty.</summary>
        public static string regRead(string app, string value)
        {
            return string.Empty;
        }
    }
}
