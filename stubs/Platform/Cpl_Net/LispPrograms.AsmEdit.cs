// Stands in for the platform's own LISP programs that the plug-in invokes by name: registered with the host when the platform loads.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Cpl_Net
{
    public static partial class LispPrograms
    {
        /// <summary>Registers the functions with the host's LISP; true when done.</summary>
        public static bool Load()
        {
            Application.LispFunctions["ath_c3d_panel_make"] = C3dPanelMake;
            return true;
        }

        /// <summary>
        /// (ath_c3d_panel_make field panelType settings): makes a panel of the type in the frame field, within the
        /// document's open transaction. The panel is a new object whose data holds the field, the type and the settings
        /// (dotted pairs); the field's PANEL then lists it, until an abort of the transaction takes both back. Gives the panel.
        /// </summary>
        private static object C3dPanelMake(ResultBuffer args)
        {
            TypedValue[] values = args?.AsArray() ?? new TypedValue[0];
            if (values.Length < 2 || !(values[0].Value is ObjectId fieldId) || !(values[1].Value is ObjectId typeId))
            {
                throw new ArgumentException("ath_c3d_panel_make: field and panel type expected");
            }
            var field = new Ename(fieldId);
            Transaction transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction;
            var panel = new DBObject();
            transaction.AddNewlyCreatedDBObject(panel, true);
            var panelName = new Ename(panel.ObjectId);
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kReadWrite, panelName))
            {
                p.set("TYPE", "PANEL");
                p.set("FIELD", field);
                p.set("DEF", new Ename(typeId));
                foreach (KeyValuePair<string, object> setting in DottedPairs(values, 2))
                {
                    p.set(setting.Key, setting.Value);
                }
            }
            Ename[] before = null;
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kReadWrite, field))
            {
                p.get("PANEL", ref before);
                p.set("PANEL", new[] { panelName });
            }
            transaction.Aborted += (sender, e) =>
            {
                using (DtaFilePointer p = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kReadWrite, field))
                {
                    p.set("PANEL", before);
                }
            };
            return panel.ObjectId;
        }

        /// <summary>The (key . value) pairs of the list starting at the index.</summary>
        private static IEnumerable<KeyValuePair<string, object>> DottedPairs(TypedValue[] values, int start)
        {
            for (int i = start; i + 2 < values.Length; i++)
            {
                if (values[i + 1].TypeCode == (short)LispDataType.DottedPair && values[i].TypeCode == (short)LispDataType.Text)
                {
                    yield return new KeyValuePair<string, object>((string)values[i].Value, values[i + 2].Value);
                }
            }
        }
    }
}
