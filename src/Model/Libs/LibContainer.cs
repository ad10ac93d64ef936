/*
 * Builds a library of folders and object definitions from one tree per enabled library type, and
 * keeps it in step as the trees change. Each tree node becomes a folder and each leaf becomes a
 * definition. Both get Guids on first sight, and those Guids are cached so the same source key
 * always maps to the same library object. Definitions are cached by Guid, so rebuilding with
 * AddToLibrary updates existing objects instead of creating new ones. Reference maps from all
 * trees are merged into two reverse indexes, and remove, rename and add operations patch these
 * caches after changing the trees.
 */
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalvoNor.Model.Libs
{
    /// <summary>
    /// Tree needs a parameterless constructor because one instance is created per library type in
    /// the filter, and its Node and Leaf values act as source keys in every cache below.
    /// </summary>
    internal class LibContainer<Tree, Node, Leaf> where Tree : ITree<Node, Leaf>, new()
    {
        /// <summary>
        /// Maps each node to its folder Guid; entries are created lazily by GetNodeId and moved by
        /// UpdateNodeId when a rename changes the node key.
        /// </summary>
        private readonly Dictionary<Node, Guid> _NodeIdCache;
        private readonly Dictionary<Leaf, Guid> _LeafIdCache;
        /// <summary>
        /// Definitions by Guid; entries are added only through CreateObjectDefinition, and later
        /// AddToLibrary runs update them in place.
        /// </summary>
        private readonly Dictionary<Guid, LibObjectDefinition> _ObjectCache;
        /// <summary>
        /// Holds leaves whose entry in the reference record has a non-empty ename array; it is
        /// filled only in the constructor.
        /// </summary>
        private readonly ISet<Leaf> _UsedDefinitions;
        /// <summary>
        /// Key is a leaf, value is the set of leaves that reference it, merged from each tree's
        /// GetXRefMap.
        /// </summary>
        private readonly Dictionary<Leaf, HashSet<Leaf>> _ReferencingLeaves;
        /// <summary>
        /// Key is a leaf, value is the set of leaves it references, merged from each tree's
        /// GetRefMap; it is the inverse view of _ReferencingLeaves.
        /// </summary>
        private readonly Dictionary<Leaf, HashSet<Leaf>> _ReferencedLeaves;

        /// <summary>
        /// Unions sets per key instead of replacing them. For example, target {A→{B}} merged with
        /// {A→{C}, D→{E}} gives {A→{B,C}, D→{E}}. A fresh set is created for new keys, so later
        /// edits do not change the tree's own map.
        /// </summary>
        private static void MergeInto(
            Dictionary<Leaf, HashSet<Leaf>> target,
            IReadOnlyDictionary<Leaf, HashSet<Leaf>> other)
        {
            foreach (KeyValuePair<Leaf, HashSet<Leaf>> pair in other)
            {
                if (!target.TryGetValue(pair.Key, out HashSet<Leaf> nodes))
                {
                    nodes = new HashSet<Leaf>();
                    target.Add(pair.Key, nodes);
                }
                nodes.UnionWith(pair.Value);
            }
        }

        internal LibContainer(Bitmask<LibraryType> typeFilter, bool checkDwgObjectRefs)
        {
            _NodeIdCache = new Dictionary<Node, Guid>();
            _LeafIdCache = new Dictionary<Leaf, Guid>();
            _ObjectCache = new Dictionary<Guid, LibObjectDefinition>();
            _UsedDefinitions = new HashSet<Leaf>();
            _ReferencingLeaves = new Dictionary<Leaf, HashSet<Leaf>>();
            _ReferencedLeaves = new Dictionary<Leaf, HashSet<Leaf>>();

            LibTrees = new Dictionary<LibraryType, Tree>();
            // One tree per flag set in the filter; all trees feed the same reference maps, so
            // references can cross library types.
            foreach (LibraryType type in typeFilter.GetFlags())
            {
                Tree tree = new Tree();
                tree.Init(LibraryHelper.ToStringType(type));
                LibTrees[type] = tree;
                MergeInto(this._ReferencingLeaves, tree.GetXRefMap());
                MergeInto(this._ReferencedLeaves, tree.GetRefMap());
            }

            // Usage is read only once here; later changes to the record are not reflected in
            // _UsedDefinitions.
            if (checkDwgObjectRefs)
            {
                string[] refKeys = new string[] { "CPL_LOBJ", "REF" };
                Ename refEname = null;
                DataItem refData = null;
                // dictXRec fills refEname only when it returns true; the pointer is disposed by
                // the using block once the data is read.
                if (Main.dictXRec(ref refEname, refKeys))
                {
                    using (DtaFilePointer fp = DtaFilePointer.open(
                        DtaType.dictionary, DtaFilePointer.kReadWrite, refEname))
                    {
                        refData = fp.get(null);
                    }
                }
                object[] keyArray = null;
                if (refData != null && refData.getKeyList(ref keyArray, null))
                {
                    // OfType skips keys that are not of type Leaf, and a key counts as used only
                    // when its ename array has at least one entry.
                    foreach (Leaf def in keyArray.OfType<Leaf>())
                    {
                        Ename[] enames = null;
                        if (refData.get(def, ref enames)
                            && enames.Length > 0)
                        {
                            _UsedDefinitions.Add(def);
                        }
                    }
                }
            }
        }

        internal Dictionary<LibraryType, Tree> LibTrees { get; }

        internal void AddToLibrary(Library lib)
        {
            // Starts from each tree's top-level nodes; repeated calls reuse existing folders and
            // definitions through the Guid caches.
            foreach (Tree tree in this.LibTrees.Values)
            {
                AddNodes(lib, tree, tree.Nodes());
            }
        }

        private void AddNodes(ILibFolderCollection folder, Tree tree, Node[] nodes)
        {
            foreach (Node node in nodes)
            {
                AddNode(folder, tree, node);
            }
        }

        /// <summary>
        /// adds the node to the LibFolder <paramref name="folder"/> including
        /// all children
        /// </summary>
        /// <param name="folder">the folder to add the node to</param>
        /// <param name="tree">the source tree</param>
        /// <param name="node">the node to be added</param>
        internal void AddNode(ILibFolderCollection folder, Tree tree, Node node)
        {
            // The folder is created or found first so that child folders and leaves attach to it;
            // the recursion runs through AddNodes.
            LibraryFolder newFolder = AddFolder(tree, folder, node);
            AddNodes(newFolder, tree, tree.Nodes(node));
            AddLeaves(newFolder, tree, tree.Leaves(node));
        }

        private LibraryFolder AddFolder(Tree tree, ILibFolderCollection folder, Node node)
        {
            // Looking up by the node's cached Guid makes this idempotent: a second call with the
            // same node returns the same folder. Metadata is read only when the folder is new, so
            // an existing folder's metadata is not refreshed here.
            Guid id = GetNodeId(node);
            LibraryFolder existingFolder = folder.Folders.FirstOrDefault(f => f.Id == id);
            if (existingFolder == null)
            {
                LibMetaData metaData = tree.GetNodeMetaData(node);
                existingFolder = folder.AddFolder(id, metaData);
            }
            return existingFolder;
        }

        private void AddLeaves(LibraryFolder folder, Tree tree, Leaf[] leaves)
        {
            foreach (Leaf leaf in leaves)
            {
                Guid id = GetLeafId(leaf);
                // A known Guid means the definition already exists. It is refreshed with current
                // metadata, references and usage instead of being recreated.
                if (_ObjectCache.TryGetValue(id, out LibObjectDefinition definition))
                {
                    if (folder.Items.All(item => item.Id != id))
                    {
                        // parent might have changed
                        folder.Add(definition);
                    }
                    LibMetaData metaData = tree.GetLeafMetaData(leaf);
                    IReadOnlyCollection<Guid> referencedBy = IsReferencedBy(leaf);
                    IReadOnlyCollection<Guid> referencing = IsReferencing(leaf);
                    bool isDefinitionUsed = this.IsDefinitionUsed(leaf);
                    definition.Update(metaData, referencedBy, referencing, isDefinitionUsed);
                }
                else
                {
                    definition = CreateObjectDefinition(folder, id, tree, leaf);
                    folder.Add(definition);
                }
            }
        }

        /// <summary>
        /// Registers the new definition in _ObjectCache; Dictionary.Add throws if the Guid is
        /// already present there.
        /// </summary>
        private LibObjectDefinition CreateObjectDefinition(
            LibraryFolder parent, Guid id, Tree tree, Leaf leaf)
        {
            LibMetaData metaData = tree.GetLeafMetaData(leaf);
            IReadOnlyCollection<Guid> referencedBy = IsReferencedBy(leaf);
            IReadOnlyCollection<Guid> referencing = IsReferencing(leaf);
            bool isDefinitionUsed = IsDefinitionUsed(leaf);
            LibObjectDefinition definition = new LibObjectDefinition(parent, id, metaData, referencedBy,
                referencing, isDefinitionUsed);
            _ObjectCache.Add(id, definition);
            return definition;
        }

        private IReadOnlyCollection<Guid> IsReferencedBy(Leaf leaf)
        {
            // Returns null rather than an empty list when nothing references the leaf. GetLeafId
            // mints Guids for referencing leaves not yet seen, so those ids match when the leaves
            // are added later.
            _ReferencingLeaves.TryGetValue(leaf, out HashSet<Leaf> observers);
            if (observers == null)
            {
                return null;
            }
            return observers.Select(l => GetLeafId(l)).ToList();
        }

        /// <summary>
        /// Same shape as IsReferencedBy, but reads the outgoing references of the leaf.
        /// </summary>
        private IReadOnlyCollection<Guid> IsReferencing(Leaf leaf)
        {
            _ReferencedLeaves.TryGetValue(leaf, out HashSet<Leaf> references);
            if (references == null)
            {
                return null;
            }
            return references.Select(l => GetLeafId(l)).ToList();
        }

        private bool IsDefinitionUsed(Leaf leaf)
        {
            return _UsedDefinitions.Contains(leaf);
        }

        /// <summary>
        /// The Guid is minted on first request and then stays fixed for that leaf key until Remove
        /// or UpdateLeafId changes the cache.
        /// </summary>
        private Guid GetLeafId(Leaf leaf)
        {
            if (_LeafIdCache.TryGetValue(leaf, out Guid id))
            {
                return id;
            }
            id = Guid.NewGuid();
            _LeafIdCache.Add(leaf, id);
            return id;
        }

        private Guid GetNodeId(Node node)
        {
            if (_NodeIdCache.TryGetValue(node, out Guid id))
            {
                return id;
            }
            id = Guid.NewGuid();
            _NodeIdCache.Add(node, id);
            return id;
        }

        /// <summary>
        /// Returns null when no definition was created for the Guid.
        /// </summary>
        internal LibObjectDefinition GetObjectDefinition(Guid id)
        {
            _ObjectCache.TryGetValue(id, out LibObjectDefinition definition);
            return definition;
        }

        /// <summary>
        /// Reverse lookup by linear scan over the cache; yields default(Leaf) when the Guid is
        /// unknown.
        /// </summary>
        internal Leaf GetLeafSourceId(Guid definitionId)
        {
            return this._LeafIdCache.FirstOrDefault(pair => pair.Value == definitionId).Key;
        }

        internal Node GetNodeSourceId(Guid id)
        {
            return this._NodeIdCache.FirstOrDefault(pair => pair.Value == id).Key;
        }

        /// <summary>
        /// Rebuilds both reference maps from scratch after each tree refreshes, while Guids and
        /// definitions stay unchanged. Definitions see the new maps only when AddToLibrary runs
        /// again.
        /// </summary>
        internal void RefreshTree()
        {
            this._ReferencingLeaves.Clear();
            this._ReferencedLeaves.Clear();
            foreach (Tree tree in this.LibTrees.Values)
            {
                tree.Refresh();
                MergeInto(this._ReferencingLeaves, tree.GetXRefMap());
                MergeInto(this._ReferencedLeaves, tree.GetRefMap());
            }
        }

        internal LibObjectDefinition GetObjectDefinition(Leaf sourceId)
        {
            // Two-step lookup: source key to Guid, then Guid to definition; null if either step
            // misses.
            if (this._LeafIdCache.TryGetValue(sourceId, out Guid defnId)
                && this._ObjectCache.TryGetValue(defnId, out LibObjectDefinition definition))
            {
                return definition;
            }

            return null;
        }

        internal void Remove(LibObjectDefinition definition)
        {
            // The source key must be resolved before _LeafIdCache is changed, because that lookup
            // depends on the cache.
            Leaf leafId = this.GetLeafSourceId(definition.Id);
            // A typed definition is removed only from its own type's tree; one with ObjectType
            // None is removed from every tree.
            if (definition.ObjectType != LibraryObjectType.None)
            {
                LibraryType libType = LibraryHelper.ToLibraryType(definition.ObjectType);
                Tree tree = this.LibTrees[libType];
                tree.RemoveLeaf(leafId);
            }
            else
            {
                foreach (Tree tree in this.LibTrees.Values)
                {
                    tree.RemoveLeaf(leafId);
                }
            }
            this._LeafIdCache.Remove(leafId);
            // For each leaf this one referenced, drops it from that leaf's referencing set. Sets
            // that become empty are removed, so IsReferencedBy returns null for them.
            if (this._ReferencedLeaves.TryGetValue(leafId, out HashSet<Leaf> referencedLeaves))
            {
                foreach (Leaf referenced in referencedLeaves)
                {
                    _ReferencingLeaves.TryGetValue(referenced, out HashSet<Leaf> referencingLeaves);
                    referencingLeaves.Remove(leafId);
                    if (referencingLeaves.Count == 0)
                    {
                        _ReferencingLeaves.Remove(referenced);
                    }
                }
                this._ReferencedLeaves.Remove(leafId);
            }
            if (this._ReferencingLeaves.TryGetValue(leafId, out HashSet<Leaf> observers))
            {
                // Removes this leaf from the references of everything that referenced it, so their
                // next lookup does not mint a new id for the removed leaf.
                foreach (Leaf referencing in observers)
                {
                    if (_ReferencedLeaves.TryGetValue(referencing, out HashSet<Leaf> references) && references.Remove(leafId) && references.Count == 0)
                    {
                        _ReferencedLeaves.Remove(referencing);
                    }
                }
                this._ReferencingLeaves.Remove(leafId);
            }
        }

        /// <summary>
        /// Drops the folder's Guid and removes the node from every tree, since one node key can
        /// appear in several trees.
        /// </summary>
        internal void Remove(LibraryFolder folder)
        {
            Node nodeId = this.GetNodeSourceId(folder.Id);
            this._NodeIdCache.Remove(nodeId);
            foreach (Tree tree in this.LibTrees.Values)
            {
                tree.RemoveNode(nodeId);
            }
        }

        /// <summary>
        /// Collects leaves per library type. The order is depth first, with child-node leaves
        /// before the node's own leaves. For example, node A with child B holding leaf b, and leaf
        /// a directly in A, yields b then a.
        /// </summary>
        internal Dictionary<LibraryType, List<Leaf>> GetAllLeaves()
        {
            Dictionary<LibraryType, List<Leaf>> result = new Dictionary<LibraryType, List<Leaf>>();
            foreach (KeyValuePair<LibraryType, Tree> pair in this.LibTrees)
            {
                result.Add(pair.Key, this.GetAllLeaves(pair.Value).ToList());
            }
            return result;
        }

        private List<Leaf> GetAllLeaves(Tree tree)
        {
            return this.GetAllLeaves(tree, tree.Nodes()).ToList();
        }

        /// <summary>
        /// Lazy iterator; the public overload materialises it with ToList before returning.
        /// </summary>
        private IEnumerable<Leaf> GetAllLeaves(Tree tree, Node[] nodes)
        {
            foreach (Node node in nodes)
            {
                foreach (Leaf leaf in this.GetAllLeaves(tree, tree.Nodes(node)))
                {
                    yield return leaf;
                }

                foreach (Leaf leaf in tree.Leaves(node))
                {
                    yield return leaf;
                }
            }
        }

        /// <summary>
        /// The tree may return a different leaf key for the new name, and UpdateLeafId moves the
        /// Guid so the definition keeps its id.
        /// </summary>
        internal void Rename(LibObjectDefinition definition, string newName)
        {
            Leaf leafId = this._LeafIdCache.FirstOrDefault(pair => pair.Value == definition.Id).Key;
            if (leafId == null)
            {
                throw new InvalidOperationException("leaf not found");
            }
            LibraryType libType = LibraryHelper.ToLibraryType(definition.ObjectType);
            Leaf newId = LibTrees[libType].RenameLeaf(leafId, newName);
            this.UpdateLeafId(leafId, newId);
        }

        internal void Rename(LibraryFolder folder, string newName)
        {
            Node nodeId = this._NodeIdCache.FirstOrDefault(pair => pair.Value == folder.Id).Key;
            if (nodeId == null)
            {
                throw new InvalidOperationException("node not found");
            }
            // RenameNode runs on every tree, and newNodeId ends up as the key returned by the last
            // tree enumerated.
            Node newNodeId = nodeId;
            foreach (KeyValuePair<LibraryType, Tree> pair in this.LibTrees)
            {
                newNodeId = pair.Value.RenameNode(nodeId, newName);
            }
            this.UpdateNodeId(nodeId, newNodeId);
        }

        internal void UpdateLeafId(Leaf oldId, Leaf newId)
        {
            // An unchanged key means the caches need no update.
            if (oldId.Equals(newId))
            {
                return;
            }
            if (this._LeafIdCache.TryGetValue(oldId, out Guid id))
            {
                this._LeafIdCache.Remove(oldId);
                // The indexer is used, so an existing entry for newId is overwritten with the
                // moved Guid.
                this._LeafIdCache[newId] = id;
            }
            LibContainer<Tree, Node, Leaf>.ReplaceLeafId(oldId, newId, this._ReferencedLeaves);
            LibContainer<Tree, Node, Leaf>.ReplaceLeafId(oldId, newId, this._ReferencingLeaves);
        }

        /// <summary>
        /// Renames the key and every occurrence inside the value sets. For example, {A→{B}, C→{A}}
        /// with A renamed to X becomes {X→{B}, C→{X}}. Changing the sets while enumerating is
        /// allowed because the dictionary itself is not modified in the loop.
        /// </summary>
        private static void ReplaceLeafId(Leaf oldId, Leaf newId, Dictionary<Leaf, HashSet<Leaf>> dict)
        {
            if (dict.ContainsKey(oldId))
            {
                // If newId is already a key, its set is replaced by the old one rather than
                // merged.
                dict[newId] = dict[oldId];
                dict.Remove(oldId);
            }
            foreach (KeyValuePair<Leaf, HashSet<Leaf>> e in dict)
            {
                if (e.Value.Contains(oldId))
                {
                    e.Value.Remove(oldId);
                    e.Value.Add(newId);
                }
            }
        }

        internal void UpdateNodeId(Node oldId, Node newId)
        {
            if (oldId.Equals(newId))
            {
                return;
            }
            if (this._NodeIdCache.TryGetValue(oldId, out Guid id))
            {
                this._NodeIdCache.Remove(oldId);
                // Add throws if newId already has a Guid.
                this._NodeIdCache.Add(newId, id);
            }
        }

        /// <summary>
        /// The node is added under the target in every tree. Because its Guid is shared, later
        /// trees find the folder created by the first one, so a single folder is returned.
        /// </summary>
        internal LibraryFolder AddFolder(LibraryFolder target, Node newNode)
        {
            foreach (Tree tree in this.LibTrees.Values)
            {
                this.AddNode(target, tree, newNode);
            }
            Guid nodeId = GetNodeId(newNode);
            return target.Folders.FirstOrDefault(f => f.Id == nodeId);
        }

        internal void AddReferences(Leaf leafId, IReadOnlyCollection<Guid> references)
        {
            // Guids that do not resolve to a known leaf are dropped; if none resolve, both maps
            // are left untouched.
            HashSet<Leaf> referencedLeaves = new HashSet<Leaf>(references.Select(r => this.GetLeafSourceId(r)).Where(r => r != null));
            if (referencedLeaves.Count == 0)
            {
                return;
            }
            // The leaf's outgoing set is replaced, while each target only gains the leaf as an
            // observer.
            this._ReferencedLeaves[leafId] = referencedLeaves;
            foreach (Leaf leaf in referencedLeaves)
            {
                if (!this._ReferencingLeaves.TryGetValue(leaf, out HashSet<Leaf> observers))
                {
                    observers = new HashSet<Leaf>();
                    this._ReferencingLeaves[leaf] = observers;
                }
                observers.Add(leafId);
            }
        }

        internal LibObjectDefinition AddDefinition(Leaf newLeaf, LibraryFolder target, LibraryType libType)
        {
            // Returns null when the library type was not enabled in the constructor's filter.
            if (!this.LibTrees.TryGetValue(libType, out Tree tree))
            {
                return null;
            }
            Guid leafId = GetLeafId(newLeaf);
            LibObjectDefinition definition = this.CreateObjectDefinition(target, leafId, tree, newLeaf);
            target.Add(definition);
            return definition;
        }

        internal bool LeafExists(Leaf leaf)
        {
            // Both steps must hit. A leaf that only has a Guid, for example because it was seen as
            // a reference, counts as absent until its definition exists.
            return this._LeafIdCache.TryGetValue(leaf, out Guid id) && this._ObjectCache.ContainsKey(id);
        }

        internal bool NodeExists(Node node)
        {
            // True as soon as a Guid has been minted for the node, even before a folder exists for
            // it.
            return this._NodeIdCache.ContainsKey(node);
        }

        internal Dictionary<Leaf, Guid> GetLeafIds()
        {
            // Returns a copy, so callers can change it without altering the cache.
            return new Dictionary<Leaf, Guid>(this._LeafIdCache);
        }
    }
}
