// Stands in for the platform's drawing records (by path and name) and its mapping of a building project for the IFC export.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ath_CSharp.Models.AthProject;
using Ath_CSharp.Models.AthProject.Model;

namespace Cpl_Net
{
    public static partial class Main
    {
        private static readonly ConditionalWeakTable<DataItem, Ename> _RecordNames = new ConditionalWeakTable<DataItem, Ename>();
        private static readonly Dictionary<long, DataItem> _RecordsByName = new Dictionary<long, DataItem>();
        private static long _NextRecordName = 1L << 41;

        /// <summary>Gets (or with add creates) the drawing record under the path; false when there is none.</summary>
        public static bool dictXRec(ref Ename en, string[] path, bool add = false)
        {
            DataItem root = DrawingDictionaries();
            DataItem node = root.Find(path);
            if (node == null)
            {
                if (!add)
                {
                    en = null;
                    return false;
                }
                root.set(path, new DataItem());
                node = root.Find(path);
            }
            en = _RecordNames.GetValue(node, n =>
            {
                var name = new Ename(++_NextRecordName);
                _RecordsByName[name.e0] = n;
                return name;
            });
            return true;
        }

        /// <summary>The data of a drawing record, or the data attached to any other object.</summary>
        internal static DataItem RecordData(Ename en)
        {
            DataItem data;
            if (!_RecordsByName.TryGetValue(en.e0, out data))
            {
                data = new DataItem();
                _RecordsByName[en.e0] = data;
            }
            return data;
        }

        /// <summary>
        /// Maps the project's items for the IFC export: the project's name under *IFC_PROJECT* and
        /// each item (number, name, type, parent, attributes, its drawing object with its colour)
        /// under *IFC_OBJECTS*.
        /// </summary>
        public static void ifc_export_map(Ename projectId)
        {
            var project = new Project(projectId, true);
            cfgSet(new object[] { "*IFC_PROJECT*", "NAME" }, project.Name);
            foreach (Item item in project.GetTreeItems<Item>(true))
            {
                object[] key = { "*IFC_OBJECTS*", item.Number };
                cfgSet(new object[] { key, "NAME" }, item.Name);
                cfgSet(new object[] { key, "TYPE" }, item.Type);
                cfgSet(new object[] { key, "PARENT" }, item.Parent?.Number);
                cfgSet(new object[] { key, "ATTR" }, item.Attributes);
                if (!Ename.isNullOrEmpty(item.Entity))
                {
                    cfgSet(new object[] { key, "SOLIDS", 0, "ENAME" }, item.Entity);
                    cfgSet(new object[] { key, "SOLIDS", 0, "COLOR" }, item.Color);
                }
            }
        }
    }
}
