/*
 * Adapts an AteTree to the ITree interface by forwarding leaf, node and text queries to it. It
 * adds cross-reference and reference maps built from the "*ATE_XREF*" configuration root, plus
 * metadata lookups resolved through leaf or node paths. Init must run before the maps or Refresh
 * are used, because Init stores the library type that Refresh replays on a fresh AteTree.
 */
using Ath_CSharp.Models.Libs;
using Cpl_Net;
using System.Collections.Generic;

namespace RalvoNor.Model.Libs
{
    /// <summary>
    ///  AteTreeExt wraps the Cpl_Net.AteTree class with additional methods for refreshing
    ///  as well as getting connection information that is important for
    ///  the workings of the ralvonor
    /// </summary>
    internal class AteTreeExt : ITree<string, string>
    {
        #region Member

        /// <summary>
        /// Library type given to Init; Refresh reuses it to rebuild the tree with the same type.
        /// </summary>
        private string _LibType;
        /// <summary>
        /// Both maps are built from the same configuration root in Init and stay null until Init
        /// has run.
        /// </summary>
        private Dictionary<string, HashSet<string>> _XRefData;
        private Dictionary<string, HashSet<string>> _RefData;

        #endregion Member

        #region Properties

        /// <summary>
        /// Starts as a new AteTree but is only usable after Init; Refresh swaps in a new instance.
        /// </summary>
        private AteTree Tree { get; set; } = new AteTree();

        #endregion Properties

        #region Methods

        public void Init(string libType)
        {
            Tree.Init(libType);
            _LibType = libType;
            var root = Main.cfgGet("*ATE_XREF*");
            _XRefData = LObjTreeExt.CreateXRefMap<string>(root);
            _RefData = LObjTreeExt.CreateRefMap<string>(root);
        }

        public string[] Leaves(string node)
        {
            return Tree.Leaves(node);
        }

        public string[] Nodes()
        {
            return Tree.Nodes();
        }

        public string[] Nodes(string node)
        {
            return Tree.Nodes(node);
        }

        /// <summary>
        /// Returns the internal dictionary typed as read-only; after Refresh this field points to a
        /// newly built map, so references obtained earlier keep the old one.
        /// </summary>
        public IReadOnlyDictionary<string, HashSet<string>> GetXRefMap()
        {
            return _XRefData;
        }

        public IReadOnlyDictionary<string, HashSet<string>> GetRefMap()
        {
            return _RefData;
        }

        public string NodeText(string node)
        {
            return Tree.ItemText(node);
        }

        public LibMetaData GetLeafMetaData(string leaf)
        {
            var path = GetLeafPath(leaf);
            return LibTreeExt.GetMetaData(path);
        }

        public LibMetaData GetNodeMetaData(string node)
        {
            var path = GetNodePath(node);
            var data = LibTreeExt.GetMetaData(path);

            // The name is only overridden when the path has at least one element; for an empty
            // path the metadata comes back exactly as GetMetaData built it.
            if (path.Length > 0)
            {
                // The last path element is used as the node's own entry, so for a three-entry path
                // the library name of the entry at index 2 replaces the metadata name.
                data.Name = Main.strLibName(path[path.Length - 1]);
            }

            return data;
        }

        /// <summary>
        /// Leaf and node paths differ only in the flag passed to atePath: true here, false in
        /// GetNodePath.
        /// </summary>
        private string[] GetLeafPath(string leaf)
        {
            var path = new string[0];
            Main.atePath(leaf, out path, true);

            return path;
        }

        private string[] GetNodePath(string node)
        {
            var path = new string[0];
            Main.atePath(node, out path, false);

            return path;
        }

        /// <summary>
        /// Discards the current tree and repeats Init with the stored library type, which also
        /// rebuilds both reference maps from configuration.
        /// </summary>
        public void Refresh()
        {
            Tree = new AteTree();
            Init(_LibType);
        }

        public void RemoveLeaf(string sourceId)
        {
            throw new System.NotImplementedException();
        }

        public void RemoveNode(string sourceId)
        {
            throw new System.NotImplementedException();
        }

        public string RenameLeaf(string oldLeafId, string newName)
        {
            throw new System.NotImplementedException();
        }

        public string RenameNode(string oldNodeId, string newName)
        {
            throw new System.NotImplementedException();
        }

        #endregion Methods
    }
}
