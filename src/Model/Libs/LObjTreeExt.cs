/*
 * Wraps an LobjTree of library objects identified by Ename and adds two cross-reference maps read
 * from the XREF record under CPL_LOBJ. Init must run before anything else: it initialises the tree
 * for a library type and builds both maps, and Refresh repeats that on a new tree. Queries,
 * removals and renames go straight to the tree. Metadata is read by opening the object's record
 * and handing it to LibTreeExt.GetMetaData. CopyLeaf and CopyNode create new dictionary records
 * inside a target node and copy the source record's whole content into them.
 */
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalvoNor.Model.Libs
{
    // --   --   --   --   --   --   --   --   --   --   --   --   -- 
    //              Hier sind KATALOG Funktionen.
    // --   --   --   --   --   --   --   --   --   --   --   --   -- 

    internal class LObjTreeExt : ITree<Ename, Ename>
    {
        /// <summary>
        /// Maps each object key of the XREF record to the set of Enames stored under it;
        /// CreateXRefMap builds it, so it is not null once Init has run.
        /// </summary>
        private Dictionary<Ename, HashSet<Ename>> _LibXRefMap; // Key=LObjTreeLeaf, Value=IcPath[]
        /// <summary>
        /// The inverse of _LibXRefMap: maps each listed Ename back to the set of keys whose XREF
        /// entry contains it.
        /// </summary>
        private Dictionary<Ename, HashSet<Ename>> _LibRefMap;

        /// <summary>
        /// Library type given to Init, kept so Refresh can call Init again with the same value.
        /// </summary>
        private string _LibType;
        internal LobjTree Tree { get; private set; } = new LobjTree();

        public void Init(string libType)
        {
            _LibType = libType;
            Tree.Init(libType, true);

            string[] xrefKeys = new string[] { "CPL_LOBJ", "XREF" };
            Ename xrefEname = null;
            // Looks up the XREF record; when there is none, xrefEname stays null or empty,
            // xrefData stays null and both maps end up empty.
            Main.dictXRec(ref xrefEname, xrefKeys);

            DataItem xrefData = null;
            if (!Ename.isNullOrEmpty(xrefEname))
            {
                using (var fp = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kReadWrite, xrefEname))
                {
                    // Reads the whole record (null key) into memory, so the file pointer is closed
                    // before the maps are built.
                    xrefData = fp.get(null);
                }
            }

            _LibXRefMap = CreateXRefMap<Ename>(xrefData);
            _LibRefMap = CreateRefMap<Ename>(xrefData);
        }

        /// <summary>
        /// Turns an XREF item into key → set of values, keeping only keys of type T and only
        /// entries whose array is non-empty. Only string and Ename are handled; any other T throws
        /// NotSupportedException, but only once a key of that type is found. For example, entries
        /// A:[X,Y] and B:[] give {A→{X,Y}}. Repeated values in one array collapse in the HashSet.
        /// </summary>
        internal static Dictionary<T, HashSet<T>> CreateXRefMap<T>(DataItem xRefData)
        {
            Dictionary<T, HashSet<T>> result = new Dictionary<T, HashSet<T>>();

            if (xRefData == null)
            {
                return result;
            }

            object[] keys = new object[] { };
            xRefData.getKeyList(ref keys);
            // Keys that are not of type T are skipped without error.
            var leaves = keys.OfType<T>();
            foreach (T key in leaves)
            {
                T[] icObjPath;
                // The array is read into a local of the concrete type and cast back to T[], which
                // works because T is that same type in this branch.
                if (typeof(T) == typeof(string))
                {
                    string[] stringArray = new string[] { };
                    xRefData.get(key, ref stringArray);

                    icObjPath = stringArray as T[];
                }
                else if (typeof(T) == typeof(Ename))
                {
                    Ename[] enameArray = new Ename[] { };
                    xRefData.get(key, ref enameArray);

                    icObjPath = enameArray as T[];
                }
                else
                {
                    throw new NotSupportedException();
                }

                // Length != default means a non-zero length, so empty entries add no key.
                if (icObjPath != null
                    && icObjPath.Length != default)
                {
                    result.Add(key, new HashSet<T>(icObjPath));
                }
            }

            return result;
        }

        /// <summary>
        /// Inverts the XREF item, so every value listed under a key maps back to that key. For
        /// entries A:[X,Y] and B:[Y] the result is {X→{A}, Y→{A,B}}. Empty entries add nothing. A
        /// value listed by several keys collects all of them in one set.
        /// </summary>
        internal static Dictionary<T, HashSet<T>> CreateRefMap<T>(DataItem xRefData)
        {
            Dictionary<T, HashSet<T>> result = new Dictionary<T, HashSet<T>>();

            if (xRefData == null)
            {
                return result;
            }

            object[] keys = new object[] { };
            xRefData.getKeyList(ref keys);
            var leaves = keys.OfType<T>();
            foreach (T internalLeaf in leaves)
            {
                T[] workingLeaves;
                if (typeof(T) == typeof(string))
                {
                    string[] stringArray = new string[] { };
                    xRefData.get(internalLeaf, ref stringArray);

                    workingLeaves = stringArray as T[];
                }
                else if (typeof(T) == typeof(Ename))
                {
                    Ename[] enameArray = new Ename[] { };
                    xRefData.get(internalLeaf, ref enameArray);

                    workingLeaves = enameArray as T[];
                }
                else
                {
                    throw new NotSupportedException();
                }

                foreach (T workingLeaf in workingLeaves)
                {
                    // The first occurrence of a value creates its set; later keys listing the same
                    // value are added to that set.
                    if (!result.TryGetValue(workingLeaf, out HashSet<T> refLeaves))
                    {
                        refLeaves = new HashSet<T>();

                        result.Add(workingLeaf, refLeaves);
                    }

                    refLeaves.Add(internalLeaf);
                }
            }

            return result;
        }

        public Ename[] Leaves(Ename node)
        {
            return Tree.Leaves(node);
        }

        public Ename[] Nodes()
        {
            return Tree.Nodes();
        }

        public Ename[] Nodes(Ename node)
        {
            return Tree.Nodes(node);
        }

        /// <summary>
        /// Returns the field itself; Refresh builds new dictionaries, so a map obtained earlier
        /// keeps its old content.
        /// </summary>
        public IReadOnlyDictionary<Ename, HashSet<Ename>> GetXRefMap()
        {
            return _LibXRefMap;
        }

        public IReadOnlyDictionary<Ename, HashSet<Ename>> GetRefMap()
        {
            return _LibRefMap;
        }

        public string NodeText(Ename node)
        {
            return Tree.ItemText(node);
        }

        /// <summary>
        /// Leaves are read as LOBJ records.
        /// </summary>
        public Ath_CSharp.Models.Libs.LibMetaData GetLeafMetaData(Ename leaf)
        {
            return GetMetaData(leaf, DtaType.LOBJ);
        }

        public Ath_CSharp.Models.Libs.LibMetaData GetNodeMetaData(Ename node)
        {
            // Nodes are read as LDIC records, and the name read from the record is replaced by the
            // tree's name for the node.
            Ath_CSharp.Models.Libs.LibMetaData result = GetMetaData(node, DtaType.LDIC);
            result.Name = Tree.Name(node);

            return result;
        }

        public Ath_CSharp.Models.Libs.LibMetaData GetMetaData(Ename id, DtaType dtaType)
        {
            using (var fp = DtaFilePointer.open(dtaType, DtaFilePointer.kReadWrite, id))
            {
                return LibTreeExt.GetMetaData(fp);
            }
        }

        public void Refresh()
        {
            // The new tree is created first because Init only initialises whatever instance Tree
            // currently holds.
            Tree = new LobjTree();
            Init(_LibType);
        }

        public void RemoveLeaf(Ename sourceId)
        {
            // Leaves and nodes are removed through the same Tree.Remove call.
            Tree.Remove(sourceId, selected: false);
        }

        public void RemoveNode(Ename sourceId)
        {
            Tree.Remove(sourceId, selected: false);
        }

        public Ename RenameLeaf(Ename oldLeafId, string newName)
        {
            // The Ename remains the record's identity, so the same id is returned after renaming.
            Tree.Rename(oldLeafId, newName);
            return oldLeafId;
        }

        public Ename RenameNode(Ename oldNodeId, string newName)
        {
            Tree.Rename(oldNodeId, newName);
            return oldNodeId;
        }

        /// <summary>
        /// Creates a new LOBJ record in the target node's folder and copies the source into it.
        /// Returns null when the target's dictionary path can't be resolved or the new record can't
        /// be created. On success the copy is also registered through Main.lobjMapAdd.
        /// </summary>
        internal Ename CopyLeaf(Ename sourceLeafId, Ename targetNodeId, string name)
        {
            string[] path = null;
            if (!Main.objDictPath(targetNodeId, ref path))
            {
                return null;
            }

            var libName = Main.strLib(_LibType, name);

            // The first path element is dropped and the library-style name is appended to form the
            // key of the new record.
            var key = path.Skip(1).ToArray().Append(libName).ToArray(); // CPL_OBJ/_LOO/_ARR oder CPL_OBJ/_LOO/_PID

            var newOne = default(Ename);
            Main.dictXRec(ref newOne, key, add: true);

            if (Ename.isNullOrEmpty(newOne))
            {
                return null;
            }

            using (var srcOne = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kRead, sourceLeafId))
            using (var dstOne = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kReadWrite, newOne))
            {
                // Copies the entire source content first, then overwrites NAME in the root section
                // so the copy carries its new name.
                dstOne.set(null, srcOne.get(null));
                dstOne.set(new string[] { "", "NAME" }, name);
            }

            Main.lobjMapAdd(newOne);
            return newOne;
        }

        /// <summary>
        /// Creates a folder record whose key is built by strLib with FOLDER, either at the top
        /// level under CPL_OBJ when no target is given or inside the target node's folder. It then
        /// copies the source LDIC content into that record unchanged. Returns null when the path
        /// lookup or the creation fails.
        /// </summary>
        internal static Ename CopyNode(Ename sourceNodeId, Ename targetNodeId, string name)
        {
            string libName = Main.strLib("FOLDER", name);

            Ename newOne;
            if (Ename.isNullOrEmpty(targetNodeId))
            {
                string[] path = new string[] { "CPL_OBJ", libName };
                newOne = Main.dictObj(path, add: true);
                if (Ename.isNullOrEmpty(newOne))
                {
                    return null;
                }
            }
            else
            {
                string[] path = null;
                if (!Main.objDictPath(targetNodeId, ref path))
                {
                    return null;
                }

                var key = path.Skip(1).ToArray().Append(libName).ToArray(); // CPL_OBJ/_LOO/_ARR oder CPL_OBJ/_LOO/_PID

                newOne = Main.dictObj(key, add: true);
                if (Ename.isNullOrEmpty(newOne))
                {
                    return null;
                }
            }

            using (DtaFilePointer srcFolObj = DtaFilePointer.open(DtaType.LDIC, DtaFilePointer.kRead, sourceNodeId))
            using (DtaFilePointer dstFolObj = DtaFilePointer.open(DtaType.LDIC, DtaFilePointer.kReadWrite, newOne))
            {
                dstFolObj.set(null, srcFolObj.get(null));
            }

            return newOne;
        }
    }
}
