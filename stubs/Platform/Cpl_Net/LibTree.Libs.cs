// Stands in for the platform's tree of a library type in the configuration ("*OBJ_LIB*/type/LIB"): folders and entries by "LIB@type@path" ids.
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class LibTree
    {
        private string _Type;

        public void Init(string type, bool considerBackupFile)
        {
            _Type = type;
        }

        private string RootId => "LIB@" + _Type + "@";

        public IEnumerable<string> Leaves() => Leaves(RootId);

        public string[] Leaves(string nodeId) => Main.TreeChildren(nodeId, "LIB", _Type, false);

        public string[] Nodes() => Nodes(RootId);

        public string[] Nodes(string nodeId) => Main.TreeChildren(nodeId, "LIB", _Type, true);

        /// <summary>The label of the entry or folder, else its name.</summary>
        public string ItemText(string id) => Main.TreeItemText(id);

        /// <summary>Removes the entry (or, when there is no entry of that id, the folder) from the configuration.</summary>
        public void Remove(string id)
        {
            string[] leaf = Main.RefPath(id, true);
            if (leaf != null && Main.CfgHasItem(new DataKey(leaf)))
            {
                Main.cfgSet(leaf, null);
                return;
            }
            string[] node = Main.RefPath(id, false);
            if (node != null)
            {
                Main.cfgSet(node, null);
            }
        }

        /// <summary>Records in "*OBJ_LIB*/type/XREF" the leaf as a referrer of each entry its ""/REF list names.</summary>
        public static void LibMapAdd(string type, string leafId)
        {
            string[] path = Main.RefPath(leafId, true);
            string[] refs = null;
            if (path != null && Main.cfgGet(path.Concat(new[] { "", "REF" }).ToArray(), ref refs))
            {
                foreach (string reference in refs)
                {
                    Main.AddReferrer(Main.cfgNodeAdd(new object[] { "*OBJ_LIB*", type, "XREF" }), reference, leafId);
                }
            }
        }

        /// <summary>Replaces the old id by the new one in the ""/REF list of the entry refId.</summary>
        public static void RefReplace(string type, string refId, string oldId, string newId)
        {
            string[] path = Main.RefPath(refId, true);
            string[] refs = null;
            if (path == null || !Main.cfgGet(path.Concat(new[] { "", "REF" }).ToArray(), ref refs))
            {
                return;
            }
            Main.cfgSet(path.Concat(new[] { "", "REF" }).ToArray(), refs.Select(r => r == oldId ? newId : r).ToArray());
        }
    }
}
