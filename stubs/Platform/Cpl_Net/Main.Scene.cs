// Stands in for the platform's writing of audited item numbers to the parts of the drawing.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>Gives every part of the class and key in the active drawing the item number (POS in its data record).</summary>
        public static void buildAuditOrderSet(string objectClass, string objKey, int itemNumber)
        {
            foreach (Ename part in ModelSpaceParts())
            {
                var record = DtaFilePointer.open(DtaType.Entity, DtaFilePointer.kReadWrite, part);
                string type = null, key = null;
                record.get(new DataKey("TYPE"), ref type);
                record.get(new DataKey("KEY"), ref key);
                if (type == objectClass && key == objKey)
                {
                    record.set(new DataKey("POS"), itemNumber);
                }
                DtaFilePointer.close(ref record);
            }
        }

        /// <summary>The entities of the active drawing's model space.</summary>
        internal static IEnumerable<Ename> ModelSpaceParts()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var parts = new List<Ename>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                foreach (ObjectId id in space)
                {
                    parts.Add(new Ename(id));
                }
                tr.Commit();
            }
            return parts;
        }
    }
}
