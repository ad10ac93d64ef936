// Stands in for the platform's object save and restore dialogs: bars and assemblies saved as stored definitions, other definitions kept by name (*OBJ_SAVED*/type/name); names chosen are queued.
using System;
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspDlg
    {
        /// <summary>The names the user chooses in the coming save-as and restore dialogs; an empty queue cancels.</summary>
        public static readonly Queue<string> NameAnswers = new Queue<string>();

        /// <summary>Restores a saved definition of the type into its attributes: 1, or 0 when cancelled or unknown.</summary>
        public static int ObjRestore(string objType, int mode, long hwndParent)
        {
            string name = NameAnswers.Count > 0 ? NameAnswers.Dequeue() : null;
            DataItem saved = name == null ? null : Main.cfgGet(new object[] { "*OBJ_SAVED*", objType, name });
            if (saved == null)
            {
                return 0;
            }
            new AttributeMgr(objType).gen_to_cfg(saved);
            Main.cfgSet(new object[] { "*HZ_" + objType + "*", "NAME" }, name);
            return 1;
        }

        /// <summary>Saves the type's definition under its current name; false when it has none.</summary>
        public static bool ObjSaveMute(string objType, IntPtr hwndParent)
        {
            string name = null;
            return Main.cfgGet(new object[] { "*HZ_" + objType + "*", "NAME" }, ref name) && SaveAs(objType, name);
        }

        /// <summary>Saves the type's definition under a name the user gives; false when cancelled.</summary>
        public static bool ObjSaveAs(string objType, long hwndParent)
        {
            string name = NameAnswers.Count > 0 ? NameAnswers.Dequeue() : null;
            return !string.IsNullOrEmpty(name) && SaveAs(objType, name);
        }

        /// <summary>A bar or an assembly as its stored definition; else the edited object's data (GEN) when there is one, else the type's attributes, stored by name.</summary>
        private static bool SaveAs(string objType, string name)
        {
            if (objType == "BAR" || objType == "BGR")
            {
                return SaveDefinition(objType, name);
            }
            DataItem data = null;
            Ename edited = new Ename();
            if (Main.editObj(ref edited, objType))
            {
                data = DtaFilePointer.open(DtaType.kReadWriteMode, DtaFilePointer.kRead, edited, null).get("GEN");
            }
            data = data ?? new AttributeMgr(objType).gen_from_cfg(false);
            if (data == null)
            {
                return false;
            }
            Main.cfgSet(new object[] { "*OBJ_SAVED*", objType, name }, data);
            Main.cfgSet(new object[] { "*HZ_" + objType + "*", "NAME" }, name);
            return true;
        }
    }
}
