// Stands in for the platform's library dialogs: picking a definition (answers queued) and saving the edit object to the library.
using System;
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspDlg
    {
        /// <summary>The user's picks in the library dialog, in order; null (or none left) cancels.</summary>
        public static readonly Queue<Ename> SelectAnswers = new Queue<Ename>();

        /// <summary>Picks a library definition of the type; null when cancelled.</summary>
        public static Ename ObjSelect(string type, Ename preselection, long ownerWindow)
        {
            return SelectAnswers.Count > 0 ? SelectAnswers.Dequeue() : null;
        }

        /// <summary>Saves the type's edit object as a new library definition.</summary>
        public static bool ObjSaveAs(string type, long ownerWindow)
        {
            return Save(type, true);
        }

        /// <summary>Saves the type's edit object into its library definition (a new one when it has none).</summary>
        public static bool ObjSaveMute(string type, IntPtr ownerWindow)
        {
            return Save(type, false);
        }

        private static bool Save(string type, bool asNew)
        {
            Ename edit = null;
            if (!Main.editObj(ref edit, type))
            {
                return false;
            }
            var objKey = new DataKey("", "OBJ");
            using (DtaFilePointer source = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, edit))
            {
                Ename lib = null;
                if (asNew || !source.get(objKey, ref lib) || Ename.isNullOrEmpty(lib))
                {
                    lib = Main.NewEngineObject();
                }
                source.set(objKey, lib);
                DataItem data = source.get(null);
                using (DtaFilePointer target = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, lib))
                {
                    target.set(null, data);
                }
            }
            return true;
        }
    }
}
