// Stands in for the platform's engine dialogs of the bar editors (their work on the edit objects and definitions, without the dialog).
using System;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspDlg
    {
        private static Ename EditObject(string type)
        {
            Ename id = new Ename();
            Main.editObj(ref id, type, true);
            return id;
        }

        /// <summary>Loads the stored definition into the edit object of the type.</summary>
        public static bool ObjRestoreDirect(string type, Ename definitionId)
        {
            if (Ename.isNullOrEmpty(definitionId))
            {
                return false;
            }
            DataItem data = ObjectStore.Data(definitionId).Clone();
            data.set(new object[] { "", "OBJ" }, definitionId);
            data.set(new object[] { "", "EDITED" }, false);
            ObjectStore.Replace(EditObject(type), data);
            string name = null;
            data.get("NAME", ref name);
            Main.cfgSet(new object[] { "*HZ_" + type + "*", "NAME" }, name);
            return true;
        }

        /// <summary>
        /// Saves the edit object of the type as the stored definition of that name: the definition it came from when it
        /// has that name, else a new one, which the edit object then belongs to.
        /// </summary>
        private static bool SaveDefinition(string type, string name)
        {
            Ename edit = EditObject(type);
            Ename definitionId = null;
            string current = null;
            if (!ObjectStore.Data(edit).get(new object[] { "", "OBJ" }, ref definitionId) || Ename.isNullOrEmpty(definitionId)
                || !ObjectStore.Data(definitionId).get(NameKey(type), ref current) || current != name)
            {
                definitionId = ObjectStore.Create(new DataItem());
            }
            ObjectStore.Data(edit).set(NameKey(type), name);
            Store(type, edit, definitionId);
            Main.cfgSet(new object[] { "*HZ_" + type + "*", "NAME" }, name);
            return true;
        }

        /// <summary>Where the definition keeps its name: an assembly (BGR) keeps its own values under the empty key.</summary>
        private static object[] NameKey(string type) => type == "BGR" ? new object[] { "", "NAME" } : new object[] { "NAME" };

        private static void Store(string type, Ename edit, Ename definitionId)
        {
            DataItem data = ObjectStore.Data(edit);
            data.set(new object[] { "", "OBJ" }, definitionId);
            DataItem stored = data.Clone();
            if (type == "BGR")
            {
                stored.remove(new object[] { "", "OBJ" });
            }
            else
            {
                data.set(new object[] { "", "EDITED" }, false);
                stored.remove("");
            }
            ObjectStore.Replace(definitionId, stored);
        }

        /// <summary>The engine's bar editor: edits the BAR edit object (there must be one).</summary>
        public static bool BarEdit(bool modal, long parent)
        {
            Ename edit = new Ename();
            return Main.editObj(ref edit, "BAR") && ObjectStore.HasData(edit);
        }

        /// <summary>The parameters of the bar definition (its PARM entries), or null without any.</summary>
        public static DataItem BarParm(Ename barDefinition, IntPtr parent)
        {
            return ObjectStore.Data(barDefinition).get("PARM");
        }

        /// <summary>Gives the part of the BAR edit object a notch machining; false without the part.</summary>
        public static bool BarEditNotch(string partKey, IntPtr parent) => SetMachining(partKey, "NOTCH");

        /// <summary>Gives the part of the BAR edit object a cut line machining; false without the part.</summary>
        public static bool BarEditCutline(string partKey, IntPtr parent) => SetMachining(partKey, "CUTLINE");

        private static bool SetMachining(string partKey, string machining)
        {
            DataItem part = ObjectStore.Data(EditObject("BAR")).Find(new object[] { "BT", partKey });
            if (part == null)
            {
                return false;
            }
            part.set("LAV", machining);
            return true;
        }
    }
}
