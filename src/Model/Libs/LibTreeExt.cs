/*
 * Manages a library of definitions kept in the configuration under *OBJ_LIB* and a type filter,
 * and exposes it as a tree whose node ids are plain paths. Each edit is written twice: to the
 * configuration at the complete path from GetPath, and to LibData, an in-memory copy of the
 * library root, at the relative path with the first two elements dropped. GetInternalId adds the
 * LIB@type@ prefix that the tree and Main.libPath expect, and ExtractPath strips it again.
 * Init(string) must run before the other members. Most edits call SetActive first, which uses the
 * file set by Init(FileInfo).
 */
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalvoNor.Model.Libs
{
    // --   --   --   --   --   --   --   --   --   --   --   --   -- 
    //           Hier sind LIB Funktionen.
    // --   --   --   --   --   --   --   --   --   --   --   --   -- 

    internal class LibTreeExt : ITree<string, string>
    {
        /// <summary>
        /// Library type; used in the configuration keys, the internal id prefix and the strLib
        /// names.
        /// </summary>
        private string _TypeFilter;
        /// <summary>
        /// Configuration key of the library root; LibData is loaded from it.
        /// </summary>
        private DataKey _LibRootKey;
        /// <summary>
        /// Configuration entry LBR; SetActive compares it with _LibFile's full path to decide
        /// whether this library is already the active one.
        /// </summary>
        private DataKey _LibFileKey;
        private FileInfo _LibFile;

        private Dictionary<string, HashSet<string>> _LibXRefMap; // Key=icPath, Value=icPath[]
        /// <summary>
        /// Inverse of _LibXRefMap, built by LObjTreeExt.CreateRefMap.
        /// </summary>
        private Dictionary<string, HashSet<string>> _LibRefMap;

        /// <summary>
        /// Copy of the library root read from the configuration and addressed with relative paths.
        /// It is not null after Init, since a missing root gives an empty DataItem.
        /// </summary>
        internal DataItem LibData { get; private set; }

        private LibTree Tree { get; set; }

        /// <summary>
        /// The tree is built first because the cross-reference data is gathered by walking it; only
        /// then are LibData and both maps derived.
        /// </summary>
        public void Init(string libType)
        {
            _TypeFilter = libType;
            _LibRootKey = new DataKey("*OBJ_LIB*", _TypeFilter);
            _LibFileKey = new DataKey("*OBJ_LIB*", _TypeFilter, "LBR");
            Tree = new LibTree();
            Tree.Init(_TypeFilter, considerBackupFile: true);

            DataItem xrefData = BuildXRefMap(Tree, _TypeFilter);

            LibData = Main.cfgGet(_LibRootKey) ?? new DataItem();
            _LibXRefMap = LObjTreeExt.CreateXRefMap<string>(xrefData);
            _LibRefMap = LObjTreeExt.CreateRefMap<string>(xrefData);
        }
        /// <summary>
        /// Only stores the file for SetActive; nothing is loaded here.
        /// </summary>
        public void Init(FileInfo libFile)
        {
            _LibFile = libFile;
        }

        /// <summary>
        /// Collects cross references through a temporary XREF entry in the configuration. The entry
        /// is cleared, LibMapAdd is called for every leaf, and the resulting entry is read. The
        /// entry is then cleared again so it does not remain in the configuration.
        /// </summary>
        private static DataItem BuildXRefMap(LibTree libTree, string type)
        {
            DataKey xrefDataKey = new DataKey("*OBJ_LIB*", type, "XREF");
            Main.cfgSet(xrefDataKey, null);

            foreach (string leaf in GetLeaves(libTree))
            {
                LibTree.LibMapAdd(type, leaf);
            }

            DataItem result = Main.cfgGet(xrefDataKey);
            Main.cfgSet(xrefDataKey, null);

            return result;
        }

        /// <summary>
        /// Returns the root leaves plus every leaf under every node at any depth, each only once.
        /// For root leaves {a}, node N with {b} and N's child C with {b,c}, the result is {a,b,c}.
        /// </summary>
        private static List<string> GetLeaves(LibTree tree)
        {
            IEnumerable<string> result = tree.Leaves();

            foreach (string node in tree.Nodes())
            {
                // LeafGroups always yields at least the node's own leaves, so Aggregate without a
                // seed never gets an empty sequence.
                result = result.Union(LeafGroups(tree, node).Aggregate(UnionLeaves));
            }

            return result.ToList();

            // Yields the node's own leaves, then the groups of each child node, depth-first.
            IEnumerable<IEnumerable<string>> LeafGroups(LibTree t, string n)
            {
                yield return t.Leaves(n);

                foreach (string child in t.Nodes(n))
                {
                    foreach (IEnumerable<string> childLeaf in LeafGroups(t, child))
                    {
                        yield return childLeaf;
                    }
                }
            }

            IEnumerable<string> UnionLeaves(IEnumerable<string> first, IEnumerable<string> second) => first.Union(second);
        }

        public string[] Leaves(string node)
        {
            // The tree needs the prefixed node id; the returned leaf ids are passed on as the tree
            // gives them.
            string internalId = GetInternalId(node);

            return Tree.Leaves(internalId);
        }

        public string[] Nodes()
        {
            // Tree node ids carry the LIB@type@ prefix; it is stripped so callers get plain paths
            // they can pass back in.
            return Tree.Nodes().Select(n => ExtractPath(n)).ToArray();
        }

        public string[] Nodes(string node)
        {
            string internalId = GetInternalId(node);

            return Tree.Nodes(internalId).Select(n => ExtractPath(n)).ToArray();
        }

        /// <summary>
        /// Keeps the text after the last '@', so LIB@T@A\B gives A\B. Without any '@', LastIndexOf
        /// returns -1 and the whole string is returned.
        /// </summary>
        private static string ExtractPath(string node)
        {
            int lastIndexOfAtsign = node.LastIndexOf('@');
            return node.Substring(lastIndexOfAtsign + 1);
        }

        public IReadOnlyDictionary<string, HashSet<string>> GetXRefMap()
        {
            return _LibXRefMap;
        }

        public IReadOnlyDictionary<string, HashSet<string>> GetRefMap()
        {
            return _LibRefMap;
        }

        public string NodeText(string node)
        {
            string internalId = GetInternalId(node);
            string[] path = GetNodePath(internalId);
            // The display text is the last path element, converted by strLibName.
            return Main.strLibName(path.Last());
        }

        public string LeafText(string leaf)
        {
            return Tree.ItemText(leaf);
        }

        public Ath_CSharp.Models.Libs.LibMetaData GetLeafMetaData(string leaf)
        {
            return GetMetaData(GetLeafPath(leaf));
        }

        public Ath_CSharp.Models.Libs.LibMetaData GetNodeMetaData(string node)
        {
            string internalId = GetInternalId(node);
            var path = GetNodePath(internalId);
            Ath_CSharp.Models.Libs.LibMetaData result = GetMetaData(path);
            // For an empty path Last would throw, so the Name read from the record is kept
            // instead.
            if (path.Length > 0)
            {
                result.Name = Main.strLibName(path.Last());
            }

            return result;
        }

        private string[] GetLeafPath(string leaf)
        {
            var path = new string[] { };
            Main.libPath(leaf, ref path, isLeaf: true);

            return path;
        }

        private string[] GetNodePath(string node)
        {
            var path = new string[] { };
            Main.libPath(node, ref path, isLeaf: false);

            return path;
        }

        /// <summary>
        /// Writes LibData into the configuration root for this library type. This is skipped when
        /// forceOverride is false and the configuration's LBR entry already names this library's
        /// file. Edits call it first so that the configuration holds this library's content before
        /// the edit is written there.
        /// </summary>
        internal void SetActive(bool forceOverride = false)
        {
            if (!forceOverride)
            {
                string current = string.Empty;
                Main.cfgGet(_LibFileKey, ref current);

                if (current == _LibFile.FullName)
                {
                    return;
                }
            }

            Main.cfgSet(new string[] { "*OBJ_LIB*", _TypeFilter }, LibData);
        }

        public void Refresh()
        {
            // Pushes LibData into the configuration before the reload below replaces LibData with
            // what the configuration holds.
            SetActive(forceOverride: false);

            Tree = new LibTree();
            Tree.Init(_TypeFilter, considerBackupFile: true);

            DataItem xrefData = BuildXRefMap(Tree, _TypeFilter);

            LibData = Main.cfgGet(_LibRootKey) ?? new DataItem();
            _LibXRefMap = LObjTreeExt.CreateXRefMap<string>(xrefData);
            _LibRefMap = LObjTreeExt.CreateRefMap<string>(xrefData);
        }

        internal static Ath_CSharp.Models.Libs.LibMetaData GetMetaData(string[] objPath)
        {
            using (var fp = DtaFilePointer.open(DtaType.LIB, DtaFilePointer.kReadWrite, objPath))
            {
                return GetMetaData(fp);
            }
        }

        /// <summary>
        /// Builds LibMetaData from an open record. For Symbol and Text the object type comes from
        /// GEN/TYPE. For Leader2 it comes from GEN/SUBTYPE, falling back to GEN/TYPE when SUBTYPE
        /// can't be read. For all other library types it comes from the root TYPE. Fields that
        /// can't be read keep their defaults: empty strings and default DateTime.
        /// </summary>
        internal static Ath_CSharp.Models.Libs.LibMetaData GetMetaData(DtaFilePointer fp)
        {
            string typeStr = string.Empty;
            fp.get(new string[] { "", "TYPE" }, ref typeStr);
            var libraryType = Ath_CSharp.Models.Libs.LibraryHelper.ToLibraryType(typeStr);

            Ath_CSharp.Models.Libs.LibraryObjectType objectType;
            if (libraryType == Ath_CSharp.Models.Libs.LibraryType.Symbol
               || libraryType == Ath_CSharp.Models.Libs.LibraryType.Text)
            {
                string subType = string.Empty;
                fp.get(new string[] { "GEN", "TYPE" }, ref subType);
                objectType = Ath_CSharp.Models.Libs.LibraryHelper.ToObjectType(subType);
            }
            else if (libraryType == Ath_CSharp.Models.Libs.LibraryType.Leader2)
            {
                string subType = string.Empty;
                if (!fp.get(new string[] { "GEN", "SUBTYPE" }, ref subType))
                {
                    fp.get(new string[] { "GEN", "TYPE" }, ref subType);
                }

                objectType = Ath_CSharp.Models.Libs.LibraryHelper.LeaderSubTypeToObjectType(subType);
            }
            else
            {
                objectType = Ath_CSharp.Models.Libs.LibraryHelper.ToObjectType(typeStr);
            }

            string label = string.Empty;
            string order = string.Empty;

            // Unknown and editable types keep label and order in the root section; the other types
            // keep them in the GEN section.
            if (objectType == Ath_CSharp.Models.Libs.LibraryObjectType.Unknown ||
                Ath_CSharp.Models.Libs.LibraryHelper.IsEditable(objectType))
            {
                fp.get(new string[] { "", "LABEL" }, ref label);
                fp.get(new string[] { "", "ORDER" }, ref order);
            }
            else
            {
                // Markup records hold GEN under index 0; the others hold it at the top level.
                DataItem genItem = objectType == Ath_CSharp.Models.Libs.LibraryObjectType.Markup
                    ? fp.get(new object[] { 0, "GEN" })
                    : fp.get("GEN");

                // Without a GEN section, label and order stay empty.
                if (genItem != null)
                {
                    label = Main.objLabel(genItem, "-1");
                    genItem.get("ORDER", ref order);
                }
            }

            string name = string.Empty;
            fp.get(new string[] { "", "NAME" }, ref name);

            DateTime creationTime = default;
            fp.get(new string[] { "", "CREATE" }, ref creationTime);

            DateTime changedTime = default;
            fp.get(new string[] { "", "CHANGE" }, ref changedTime);

            var result = new Ath_CSharp.Models.Libs.LibMetaData()
            {
                Type = objectType,
                Label = label,
                Name = name,
                ItemNumber = order,
                CreationTime = creationTime,
                ChangedTime = changedTime,
            };

            return result;
        }

        /// <summary>
        /// sourceId is already an internal leaf id, so it is not prefixed. The tree entry is
        /// removed first, then the relative entry in LibData is cleared by setting it to null.
        /// </summary>
        public void RemoveLeaf(string sourceId)
        {
            SetActive(forceOverride: false);

            // Die interne ID ist die Lib-referenz
            Tree.Remove(sourceId);

            string[] path = GetPath(sourceId, isLeaf: true);
            LibData.set(path, null);
        }

        /// <summary>
        /// Node ids arrive as plain paths and are prefixed before use.
        /// </summary>
        public void RemoveNode(string sourceId)
        {
            SetActive(forceOverride: false);

            string internalId = GetInternalId(sourceId);
            Tree.Remove(internalId);

            string[] path = GetPath(internalId, isLeaf: false);
            LibData.set(path, null);
        }

        /// <summary>
        /// Renames the leaf in the configuration and in LibData, in each only where the item
        /// exists. NAME is written through the old path, which is still valid before the key is
        /// renamed. Returns the new leaf reference: for a complete path [p0,p1,p2,p3,old], the last
        /// element is replaced, the first three are dropped, and libRef is applied to [p3,
        /// strLib(type,newName)].
        /// </summary>
        public string RenameLeaf(string oldLeafId, string newName)
        {
            SetActive(forceOverride: false);

            string[] path = GetPath(oldLeafId, isLeaf: true, complete: true);
            DataKey fullKey = new DataKey(path);
            if (Main.CfgHasItem(fullKey))
            {
                Main.cfgSet(path.Append("").Append("NAME").ToArray(), newName);
                Main.CfgSetKey(fullKey, Main.strLib(_TypeFilter, newName));
            }

            var relPath = GetPath(oldLeafId, isLeaf: true);
            var relKey = new DataKey(relPath);
            if (LibData.HasItem(relKey))
            {
                var adress = relPath.Append("").Append("NAME").ToArray();
                LibData.set(adress, newName);
                LibData.SetKey(relKey, Main.strLib(_TypeFilter, newName));
            }

            // path is not used as a key after this point, so it is overwritten in place to build
            // the result.
            path[path.Length - 1] = Main.strLib(_TypeFilter, newName);
            var newRelPath = path.Skip(2).ToArray();

            var refPath = newRelPath.Skip(1).ToArray();
            return Main.libRef(_TypeFilter, refPath);
        }

        /// <summary>
        /// Renames the node's key to the FOLDER-style name in the configuration and in LibData, in
        /// each only where the item exists; no NAME field is written. Returns the new path in plain
        /// form, as Nodes returns it.
        /// </summary>
        public string RenameNode(string oldNodeId, string newName)
        {
            SetActive(forceOverride: false);

            string internalId = GetInternalId(oldNodeId);
            string name = Main.strLib("FOLDER", newName); // SOLL ID
            var oldName = GetPath(internalId, isLeaf: false, complete: true);

            var oldFullKey = new DataKey(oldName);
            if (Main.CfgHasItem(oldFullKey))
            {
                Main.CfgSetKey(oldFullKey, name);
            }

            var oldRelativeNames = GetPath(internalId, isLeaf: false);
            var oldRelativeKey = new DataKey(oldRelativeNames);
            if (LibData.HasItem(oldRelativeKey))
            {
                LibData.SetKey(oldRelativeKey, name);
            }

            // Erstelle Resultat und liefere es zurück.
            var resultNames = oldRelativeNames.ToArray(); // copy
            resultNames[resultNames.Length - 1] = name;

            // The first relative element is dropped before libRef, and everything up to the last
            // '@' is then cut from the reference.
            var skipped = resultNames.Skip(1).ToArray();

            var result = Main.libRef(_TypeFilter, skipped);
            int lastIndexOfAtsign = result.LastIndexOf('@');
            return result.Substring(lastIndexOfAtsign + 1);
        }

        /// <summary>
        /// For type T and path A\B the result is LIB@T@A\B.
        /// </summary>
        private string GetInternalId(string path)
        {
            return $"LIB@{_TypeFilter}@{path}";
        }

        /// <summary>
        /// The complete path addresses the configuration. Without complete, the first two elements
        /// are dropped, which gives the path within LibData.
        /// </summary>
        internal static string[] GetPath(string sourceId, bool isLeaf, bool complete = false)
        {
            string[] path = new string[] { };
            Main.libPath(sourceId, ref path, isLeaf);

            if (complete)
            {
                return path;
            }

            return path.Skip(2).ToArray();
        }

        /// <summary>
        /// Moving means copying to the new key, setting NAME there, then clearing the old key. This
        /// is done in the settings first and then in LibData. If the new path equals the old one,
        /// the old key is kept.
        /// </summary>
        internal string MoveLeaf(string defId, string targetPath, string newName)
        {
            SetActive(forceOverride: false);

            string newDefId = GetInternalId(targetPath + "\\" + newName);
            var oldComplete = GetPath(defId, isLeaf: true, complete: true);
            var newComplete = GetPath(newDefId, isLeaf: true, complete: true);

            Main.cfgSet(newComplete, Main.cfgGet(oldComplete));

            // NAME is written at the new location even when the old and new paths are equal, so a
            // leaf that stays in place is still renamed.
            Main.cfgSet(newComplete.Append("").Append("NAME").ToArray(), newName);
            if (!newComplete.SequenceEqual(oldComplete))
            {
                Main.cfgSet(oldComplete, null);
            }

            var oldPath = GetPath(defId, isLeaf: true);
            var newPath = GetPath(newDefId, isLeaf: true);

            LibData.set(newPath, LibData.get(oldPath));
            LibData.set(newPath.Append("").Append("NAME").ToArray(), newName);
            if (!newPath.SequenceEqual(oldPath))
            {
                LibData.set(oldPath, null);
            }

            // Returns a leaf reference built from the new relative path without its first element,
            // the same form RenameLeaf returns.
            return Main.libRef(_TypeFilter, newPath.Skip(1).ToArray());
        }

        /// <summary>
        /// A blank targetPath moves the node to the top level. Returns the plain new path, not a
        /// reference.
        /// </summary>
        internal string MoveNode(string oldPath, string targetPath, string newName)
        {
            SetActive(forceOverride: false);

            string newId = string.IsNullOrWhiteSpace(targetPath) 
                ? newName
                : targetPath + "\\" + newName;

            string oldDefId = GetInternalId(oldPath);
            string newDefId = GetInternalId(newId);
            var oldComplete = GetPath(oldDefId, isLeaf: false, complete: true);
            var newComplete = GetPath(newDefId, isLeaf: false, complete: true);

            // Same copy-then-clear order as MoveLeaf. If the paths are the same, the node is
            // kept.
            Main.cfgSet(newComplete, Main.cfgGet(oldComplete));
            if (!newComplete.SequenceEqual(oldComplete))
            {
                Main.cfgSet(oldComplete, null);
            }

            var oldRelative = GetPath(oldDefId, isLeaf: false);
            var newRelative = GetPath(newDefId, isLeaf: false);

            LibData.set(newRelative, LibData.get(oldRelative));
            if (!newRelative.SequenceEqual(oldRelative))
            {
                LibData.set(oldRelative, null);
            }

            return newId;
        }

        /// <summary>
        /// A null definition is ignored. Otherwise the data is written at the leaf's complete path
        /// in the configuration and at its relative path in LibData, replacing whatever was there.
        /// </summary>
        internal void ImportDefinition(string definitionPath, DataItem definitionData)
        {
            if (definitionData == null)
            {
                return;
            }

            string defId = GetInternalId(definitionPath);
            var complete = GetPath(defId, isLeaf: true, complete: true);
            var relative = GetPath(defId, isLeaf: true);

            Main.cfgSet(complete, definitionData);

            LibData.set(relative, definitionData);
        }

        internal void CreateFolder(string nodePath, DataItem folderData)
        {
            SetActive(forceOverride: false);

            string complete = GetInternalId(nodePath);
            // The appended empty element places folderData in the node's "" section, the section
            // that other methods here use for NAME and LABEL.
            var path = GetPath(complete, isLeaf: false, complete: true).Append(string.Empty).ToArray();
            Main.cfgSet(path, folderData);

            var relative = path.Skip(2).ToArray(); // Namespace & Location wird entfernt.

            LibData.set(relative, folderData);
        }

        /// <summary>
        /// Copies a leaf into targetPath under newName and returns the new internal id with its
        /// prefix. A blank targetPath throws, so a leaf can't be copied to the root.
        /// </summary>
        internal string Copy(string sourceLeafId, string targetPath, string newName)
        {
            if (string.IsNullOrWhiteSpace(targetPath))
            {
                throw new InvalidOperationException("Cannot copy to root");
            }

            SetActive(forceOverride: false);

            string defId = GetInternalId(targetPath + "\\" + newName);
            var complete = GetPath(sourceLeafId, isLeaf: true, complete: true);
            var targetComplete = GetPath(defId, isLeaf: true, complete: true);
            var targetRelative = GetPath(defId, isLeaf: true);

            // Copy config:
            DataItem copyMe = Main.cfgGet(complete);
            // The source is read from the configuration, not LibData. NAME is replaced and CREATE
            // is set to the current UTC time before the item is written to both places.
            copyMe.set(new string[] { "", "NAME" }, newName);
            copyMe.set(new string[] { "", "CREATE" }, DateTime.UtcNow);

            Main.cfgSet(targetComplete, copyMe);

            LibData.set(targetRelative, copyMe);

            return defId;
        }

        internal void UpdateLeafDescription(string leafId, string newDescription)
        {
            UpdateDescription(leafId, newDescription, isLeaf: true);
        }

        internal void UpdateNodeDescription(string nodePath, string newDescription)
        {
            var internalId = GetInternalId(nodePath);
            UpdateDescription(internalId, newDescription, isLeaf: false);
        }

        /// <summary>
        /// Writes the description as LABEL in the "" section. Leaf ids arrive already internal;
        /// node paths are prefixed by UpdateNodeDescription.
        /// </summary>
        private void UpdateDescription(string internalId, string newDescription, bool isLeaf)
        {
            SetActive(forceOverride: false);

            string[] complete = GetPath(internalId, isLeaf: isLeaf, complete: true)
                .Append("").Append("LABEL").ToArray();

            string[] relative = complete.Skip(2).ToArray();

            Main.cfgSet(complete, newDescription);
            LibData.set(relative, newDescription);
        }

        /// <summary>
        /// Unlike Copy, a blank targetPath is allowed and places the copy at the top level. The
        /// source node is read from LibData, and the returned id carries the LIB@ prefix.
        /// </summary>
        internal string CopyNode(string sourcePath, string targetPath, string newName)
        {
            SetActive(forceOverride: false);

            targetPath = string.IsNullOrWhiteSpace(targetPath)
               ? newName
               : targetPath + "\\" + newName;

            string targetId = GetInternalId(targetPath);
            var sourceRelative = GetPath(GetInternalId(sourcePath), isLeaf: false);
            var targetRelative = GetPath(targetId, isLeaf: false);
            var targetComplete = GetPath(targetId, isLeaf: false, complete: true);
            // Only LibData is read, so the source node has to be present there.
            DataItem copy = LibData.get(sourceRelative);
            Main.cfgSet(targetComplete, copy);
            LibData.set(targetRelative, copy);

            return targetId;
        }
    }
}
