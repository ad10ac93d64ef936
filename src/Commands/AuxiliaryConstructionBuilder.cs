using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using NetCommands;
using System.Collections.Generic;

namespace RalvoNor.Model.Scene
{
    /// <summary>
    /// Draws an auxiliary construction in the model space of the active drawing, one line (or arc, for a
    /// bulged segment) per segment of the contour. The entities are created in the open top transaction,
    /// so aborting it removes them again.
    /// </summary>
    public static class AuxiliaryConstructionBuilder
    {
        public static Ename[] run(VertexArray vertices)
        {
            List<Ename> created = new List<Ename>();
            if (vertices == null || vertices.len() == 0)
                return created.ToArray();

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tr = db.TransactionManager.TopTransaction;
            bool own = tr == null;
            if (own)
                tr = db.TransactionManager.StartTransaction();
            BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            for (int i = 0; i < vertices.len(); i++)
            {
                Vertex v = vertices.getVertex(i);
                Entity segment;
                if (v.bulg == 0.0)
                {
                    segment = new Line(ToPoint(v.p1), ToPoint(v.p2));
                }
                else
                {
                    // A positive bulge turns counter-clockwise from p1 to p2, a negative one clockwise.
                    Cpl_Net.Point3d c = v.center();
                    double a1 = System.Math.Atan2(v.p1.y - c.y, v.p1.x - c.x);
                    double a2 = System.Math.Atan2(v.p2.y - c.y, v.p2.x - c.x);
                    segment = v.bulg > 0 ? new Arc(ToPoint(c), v.radius(), a1, a2) : new Arc(ToPoint(c), v.radius(), a2, a1);
                }
                space.AppendEntity(segment);
                tr.AddNewlyCreatedDBObject(segment, true);
                created.Add(ACADScene.ToEname(segment.ObjectId));
            }
            if (own)
            {
                tr.Commit();
                tr.Dispose();
            }
            return created.ToArray();
        }

        static Autodesk.AutoCAD.Geometry.Point3d ToPoint(Cpl_Net.Point3d p)
        {
            return new Autodesk.AutoCAD.Geometry.Point3d(p.x, p.y, p.z);
        }
    }
}
