// Stands in for the platform's tree of a library type in the drawing (CPL_OBJ): folders (dictionaries) and records by entity name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class LobjTree
    {
        private string _Type;

        public void Init(string type, bool withFolders)
        {
            _Type = type;
        }

        /// <summary>The folders directly under the drawing's library (CPL_OBJ).</summary>
        public Ename[] Nodes()
        {
            Ename root = Main.dictObj(new[] { Main.DrawingLibraryDict }, false);
            return root == null ? new Ename[0] : Nodes(root);
        }

        public Ename[] Nodes(Ename node)
        {
            return Main.dictEntries(node).Where(e => e.Value.IsDictionary).Select(e => e.Value.Id).ToArray();
        }

        /// <summary>The records of the type in the folder.</summary>
        public Ename[] Leaves(Ename node)
        {
            return Main.dictEntries(node).Where(e => !e.Value.IsDictionary && Main.strLibType(e.Key) == _Type).Select(e => e.Value.Id).ToArray();
        }

        public string Name(Ename en) => Main.strLibName(Main.dictKey(en));

        /// <summary>The label of the record or folder, else its name.</summary>
        public string ItemText(Ename en)
        {
            string label = null;
            using (DtaFilePointer fp = DtaFilePointer.open(DtaType.LOBJ, DtaFilePointer.kRead, en))
            {
                fp.get(new[] { "", "LABEL" }, ref label);
            }
            return string.IsNullOrEmpty(label) ? Name(en) : label;
        }

        /// <summary>Takes the record or folder out of the drawing, and the record out of the xref map.</summary>
        public void Remove(Ename en, bool selected)
        {
            Main.dictRemove(en);
            Ename map = null;
            if (Main.dictXRec(ref map, new[] { "CPL_LOBJ", "XREF" }, false))
            {
                Main.RemoveFromXRefMap(Main.EntryOf(map).Node, en);
            }
        }

        /// <summary>Gives the record (its key and ""/NAME) or the folder (its key) the new name.</summary>
        public void Rename(Ename en, string newName)
        {
            string key = Main.dictKey(en);
            if (key == null)
            {
                return;
            }
            Main.DictEntry entry = Main.EntryOf(en);
            Main.dictRename(en, Main.strLib(Main.strLibType(key) ?? (entry.IsDictionary ? Main.LibFolderType : _Type), newName));
            if (!entry.IsDictionary)
            {
                entry.Node.set(new[] { "", "NAME" }, newName);
            }
        }
    }
}
