using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using NetCommands;
using System.Collections.Generic;

namespace RalvoNor.Model.Scene
{
    /// <summary>
    /// Draws an auxiliary construction as lines in the model space of the active drawing, one line per
    /// segment of the contour (closing segment included for a closed contour). The lines are created
    /// in the open top transaction, so aborting it removes them again.
    /// </summary>
    public static class AuxiliaryConstructionBuilder
    {
        public static Ename[] run(VertexArray vertices)
        {
            List<Ename> created = new List<Ename>();
            int count = vertices.len();
            int segments = vertices.closed ? count : count - 1;
            if (count < 2)
                return created.ToArray();

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tr = db.TransactionManager.TopTransaction;
            bool own = tr == null;
            if (own)
                tr = db.TransactionManager.StartTransaction();
            BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            for (int i = 0; i < segments; i++)
            {
                Cpl_Net.Point3d a = vertices.getVertex(i).p1;
                Cpl_Net.Point3d b = vertices.getVertex((i + 1) % count).p1;
                Line line = new Line(new Autodesk.AutoCAD.Geometry.Point3d(a.x, a.y, a.z), new Autodesk.AutoCAD.Geometry.Point3d(b.x, b.y, b.z));
                space.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                created.Add(ACADScene.ToEname(line.ObjectId));
            }
            if (own)
            {
                tr.Commit();
                tr.Dispose();
            }
            return created.ToArray();
        }
    }
}
