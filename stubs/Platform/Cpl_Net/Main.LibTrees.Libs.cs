// Stands in for the platform's tree functions shared by the library and catalogue trees: children of a node id, item texts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>The ids of the folders (or the entries of the type) under the node id of a library or the catalogue.</summary>
        internal static string[] TreeChildren(string nodeId, string prefix, string type, bool folders)
        {
            string idType;
            string[] names;
            if (!SplitRef(nodeId, prefix, out idType, out names))
            {
                return new string[0];
            }
            string[] path = RefPath(nodeId, false);
            DataItem node = path == null ? null : cfgNode(path);
            if (node == null)
            {
                return new string[0];
            }
            string basePath = string.Join("\\", names);
            var ids = new List<string>();
            foreach (var child in node.Children)
            {
                string key = Convert.ToString(child.Key);
                string keyType = strLibType(key);
                if (folders ? keyType == LibFolderType : keyType == type)
                {
                    string name = strLibName(key);
                    ids.Add(prefix + "@" + type + "@" + (basePath.Length == 0 ? name : basePath + "\\" + name));
                }
            }
            return ids.ToArray();
        }

        internal static string TreeItemText(string id)
        {
            string[] path = RefPath(id, true);
            string label = null;
            if (path != null && cfgGet(path.Concat(new[] { "", "LABEL" }).ToArray(), ref label) && !string.IsNullOrEmpty(label))
            {
                return label;
            }
            path = RefPath(id, false);
            if (path != null && cfgGet(path.Concat(new[] { "", "LABEL" }).ToArray(), ref label) && !string.IsNullOrEmpty(label))
            {
                return label;
            }
            int cut = id.LastIndexOfAny(new[] { '\\', '@' });
            return id.Substring(cut + 1);
        }
    }
}
