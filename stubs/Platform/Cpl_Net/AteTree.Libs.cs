// Stands in for the platform's catalogue tree of a type (its content under the catalogue root of the configuration): folders and entries by "ATE@type@path" ids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class AteTree
    {
        private string _Type;

        /// <summary>
        /// Reads the catalogue of the type (its content is under the catalogue root of the configuration) and records
        /// in "*ATE_XREF*", for each entry an entry references (its ""/REF list), the entries that reference it.
        /// </summary>
        public void Init(string type)
        {
            _Type = type;
            AddReferences(RootId);
        }

        private void AddReferences(string nodeId)
        {
            foreach (string leaf in Leaves(nodeId))
            {
                string[] path = Main.RefPath(leaf, true);
                string[] refs = null;
                if (Main.cfgGet(path.Concat(new[] { "", "REF" }).ToArray(), ref refs))
                {
                    foreach (string reference in refs)
                    {
                        Main.AddReferrer(Main.cfgNodeAdd("*ATE_XREF*"), reference, leaf);
                    }
                }
            }
            foreach (string node in Nodes(nodeId))
            {
                AddReferences(node);
            }
        }

        private string RootId => "ATE@" + _Type + "@";

        public string[] Leaves(string nodeId) => Main.TreeChildren(nodeId, "ATE", _Type, false);

        public string[] Nodes() => Nodes(RootId);

        public string[] Nodes(string nodeId) => Main.TreeChildren(nodeId, "ATE", _Type, true);

        public string ItemText(string id) => Main.TreeItemText(id);
    }
}
