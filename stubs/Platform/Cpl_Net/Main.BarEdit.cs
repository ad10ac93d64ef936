// Stands in for the platform's base library: edit objects, object types, outline geometry and the bar blocks of the bar editors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>The objects the bar editors asked the platform to update, in order.</summary>
        public static readonly List<Ename> UpdatedObjects = new List<Ename>();

        /// <summary>The edit object of the type; with create, a missing one is made (empty) and becomes the type's edited object.</summary>
        public static bool editObj(ref Ename id, string type, bool create)
        {
            if (editObj(ref id, type))
            {
                return true;
            }
            if (!create)
            {
                return false;
            }
            id = ObjectStore.Create(new DataItem());
            cfgSet(new object[] { "*HZ_" + type + "*", "ORIG" }, id.e0);
            return true;
        }

        /// <summary>The entity's kind (INSERT, LWPOLYLINE, ATH_BAR, ...); the platform's TYPE is read apart from it.</summary>
        public static bool objectType(Ename id, ref string type)
        {
            var entity = HostObject(id) as Autodesk.AutoCAD.DatabaseServices.Entity;
            if (entity == null)
            {
                return false;
            }
            type = entity.DxfName;
            return true;
        }

        /// <summary>The host's object behind the name, or null.</summary>
        internal static object HostObject(Ename id)
        {
            if (Ename.isNullOrEmpty(id))
            {
                return null;
            }
            var objectId = new Autodesk.AutoCAD.DatabaseServices.ObjectId(new IntPtr(id.e0));
            if (!objectId.IsValid)
            {
                return null;
            }
            using (var tr = objectId.Database.TransactionManager.StartTransaction())
            {
                return tr.GetObject(objectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, true);
            }
        }

        private static string PlatformType(Ename id)
        {
            string type = null;
            return !Ename.isNullOrEmpty(id) && ObjectStore.Entity(id).get("TYPE", ref type) ? type : null;
        }

        /// <summary>A bar (of a bar definition).</summary>
        public static bool barType(Ename id) => PlatformType(id) == "BAR";

        /// <summary>A norm bar (a profile by norm).</summary>
        public static bool normBarType(Ename id) => PlatformType(id) == "NORMBAR";

        /// <summary>An inserted bar cross-section.</summary>
        public static bool barCsType(Ename id) => PlatformType(id) == "BARCS";

        /// <summary>The drawing's insertion unit.</summary>
        public static lUnit acad_insunit() => acadUnitGet();

        /// <summary>Updates the object in the drawing (recorded).</summary>
        public static void objUpd(Ename id)
        {
            lock (UpdatedObjects)
            {
                UpdatedObjects.Add(id);
            }
        }

        /// <summary>The object's placement (block or object space to the drawing): a platform object's MTX, else the host entity's.</summary>
        public static Matrix3d gEMtx(Ename id)
        {
            Matrix3d mtx = null;
            if (ObjectStore.Entity(id).get("MTX", ref mtx))
            {
                return new Matrix3d(mtx);
            }
            return HostPlacement(HostObject(id));
        }

        /// <summary>
        /// The outlines of a bar definition's parts' contours placed by their matrices (and by the parameters' MTX);
        /// parts exchanged for NUL are left out.
        /// </summary>
        internal static List<VertexArray> BarOutlines(DataItem data, DataItem parm)
        {
            var image = new List<VertexArray>();
            parm = parm ?? new DataItem();
            Matrix3d placement = null;
            parm.get("MTX", ref placement);
            DataItem parts = data.Find("BT");
            if (parts == null)
            {
                return image;
            }
            foreach (var part in parts.Children)
            {
                string exchange = null;
                if (parm.get(new object[] { "EXCHG", part.Key }, ref exchange) && exchange == "NUL")
                {
                    continue;
                }
                Vertex3Array contour = null;
                Matrix3d mtx = null;
                if (!part.Value.get("CONTOUR", ref contour))
                {
                    continue;
                }
                part.Value.get("MTX", ref mtx);
                var placed = new Vertex3Array(contour);
                if (mtx != null)
                {
                    placed.transformBy(mtx);
                }
                if (placement != null)
                {
                    placed.transformBy(placement);
                }
                for (int i = 0; i < placed.len(); i++)
                {
                    Vertex2Array region = placed.getVertex2Array(i);
                    for (int j = 0; j < region.len(); j++)
                    {
                        image.Add(region.getVertexArray(j));
                    }
                }
            }
            return image;
        }

        /// <summary>The placement of a host entity: a block reference's block transform, else none.</summary>
        private static Matrix3d HostPlacement(object obj)
        {
            return obj is Autodesk.AutoCAD.DatabaseServices.BlockReference reference ? FromHost(reference.BlockTransform) : new Matrix3d();
        }

        private static Matrix3d FromHost(Autodesk.AutoCAD.Geometry.Matrix3d m)
        {
            var r = new Matrix3d();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i, j] = m[i, j];
                }
            }
            return r;
        }

        private static Point3d FromHost(Autodesk.AutoCAD.Geometry.Point3d p) => new Point3d(p.X, p.Y, p.Z);

        private static Autodesk.AutoCAD.Geometry.Point3d ToHost(Point3d p) => new Autodesk.AutoCAD.Geometry.Point3d(p.x, p.y, p.z);

        /// <summary>The outline of a curve entity (polyline, circle, arc, line) in the drawing; empty for anything else.</summary>
        public static VertexArray gEVl(Ename id, bool closedOnly)
        {
            var vl = new VertexArray();
            switch (HostObject(id))
            {
                case Autodesk.AutoCAD.DatabaseServices.Polyline pl:
                    int n = pl.NumberOfVertices;
                    for (int i = 0; i < (pl.Closed ? n : n - 1); i++)
                    {
                        vl.append(new Vertex(FromHost(pl.GetPoint3dAt(i)), FromHost(pl.GetPoint3dAt((i + 1) % n)), pl.GetBulgeAt(i)));
                    }
                    break;
                case Autodesk.AutoCAD.DatabaseServices.Circle c:
                    Point3d center = FromHost(c.Center);
                    var east = new Point3d(center.x + c.Radius, center.y, center.z);
                    var west = new Point3d(center.x - c.Radius, center.y, center.z);
                    vl.append(new Vertex(east, west, 1.0)).append(new Vertex(west, east, 1.0));
                    break;
                case Autodesk.AutoCAD.DatabaseServices.Arc a:
                    double sweep = a.EndAngle - a.StartAngle;
                    while (sweep <= 0)
                    {
                        sweep += 2 * Math.PI;
                    }
                    vl.append(new Vertex(FromHost(a.StartPoint), FromHost(a.EndPoint), gAngBulg(sweep)));
                    break;
                case Autodesk.AutoCAD.DatabaseServices.Line l:
                    vl.append(new Vertex(FromHost(l.StartPoint), FromHost(l.EndPoint)));
                    break;
            }
            return closedOnly && !gVlChk(vl) ? new VertexArray() : vl;
        }

        /// <summary>A new anonymous block of the active drawing; gives its record.</summary>
        private static Autodesk.AutoCAD.DatabaseServices.BlockTableRecord NewBlock(Autodesk.AutoCAD.DatabaseServices.Transaction tr, Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            var record = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord { Name = "*U" };
            var table = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
            table.Add(record);
            tr.AddNewlyCreatedDBObject(record, true);
            return record;
        }

        /// <summary>Appends the outline as a polyline to the block.</summary>
        private static void AppendOutline(Autodesk.AutoCAD.DatabaseServices.Transaction tr, Autodesk.AutoCAD.DatabaseServices.BlockTableRecord block, VertexArray vl)
        {
            var pl = new Autodesk.AutoCAD.DatabaseServices.Polyline();
            for (int i = 0; i < vl.len(); i++)
            {
                Vertex v = vl.getVertex(i);
                pl.AddVertexAt(i, new Autodesk.AutoCAD.Geometry.Point2d(v.p1.x, v.p1.y), v.bulg, 0, 0);
            }
            pl.Closed = gVlChk(vl);
            block.AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
        }

        /// <summary>
        /// The cross-section block of a bar definition: an anonymous block with the outlines of the parts' contours
        /// (placed by their matrices and the parameters' MTX); gives the block's name.
        /// </summary>
        public static string barCsBlk0(DataItem barData, DataItem parameters)
        {
            List<VertexArray> outlines = BarOutlines(barData, parameters);
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var block = NewBlock(tr, db);
                foreach (VertexArray vl in outlines)
                {
                    AppendOutline(tr, block, vl);
                }
                tr.Commit();
                return block.Name;
            }
        }

        /// <summary>
        /// Generates an object from its data into the block: a norm profile (W x H, T) as its outer and inner rectangle,
        /// placed by the matrix.
        /// </summary>
        public static void obj_make(DataItem genData, Matrix3d mtx, Ename blockId)
        {
            double w = 0, h = 0, t = 0;
            genData.get("W", ref w);
            genData.get("H", ref h);
            genData.get("T", ref t);
            var block = HostObject(blockId) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
            if (block == null || w <= 0 || h <= 0)
            {
                return;
            }
            using (var tr = block.Database.TransactionManager.StartTransaction())
            {
                AppendOutline(tr, block, Rectangle(w, h).transformBy(mtx));
                if (t > 0 && 2 * t < w && 2 * t < h)
                {
                    AppendOutline(tr, block, Rectangle(w - 2 * t, h - 2 * t).transformBy(mtx));
                }
                tr.Commit();
            }
        }

        private static VertexArray Rectangle(double w, double h)
        {
            var a = new Point3d(-w / 2, -h / 2);
            var b = new Point3d(w / 2, -h / 2);
            var c = new Point3d(w / 2, h / 2);
            var d = new Point3d(-w / 2, h / 2);
            return new VertexArray(new Vertex(a, b)).append(new Vertex(b, c)).append(new Vertex(c, d)).append(new Vertex(d, a));
        }

        /// <summary>The key of a glazing thickness (clamping), e.g. 24 gives "24".</summary>
        public static string strGdKey(double clamping) => clamping.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>The angle of the direction from one point to the other in the XY plane (radians).</summary>
        public static double angle(Point3d from, Point3d to) => Math.Atan2(to.y - from.y, to.x - from.x);

        /// <summary>The bulge of an arc with the included angle.</summary>
        public static double gAngBulg(double includedAngle) => Math.Tan(includedAngle / 4);

        /// <summary>Whether the outline is one closed chain (each segment starts where the last ended).</summary>
        public static bool gVlChk(VertexArray vl)
        {
            if (vl == null || vl.len() == 0)
            {
                return false;
            }
            for (int i = 0; i < vl.len(); i++)
            {
                Vertex v = vl.getVertex(i);
                Vertex next = vl.getVertex((i + 1) % vl.len());
                if (!v.p2.isEqualTo(next.p1) && v.p2.distanceTo(next.p1) > 1e-6)
                {
                    return false;
                }
            }
            return vl.len() > 1 || vl.getVertex(0).bulg != 0.0;
        }

        public static void g2d(ref VertexArray vl)
        {
            for (int i = 0; i < vl.len(); i++)
            {
                vl.getVertex(i).p1.z = 0;
                vl.getVertex(i).p2.z = 0;
            }
        }

        public static void g2d(ref Vertex2Array vll)
        {
            for (int i = 0; i < vll.len(); i++)
            {
                VertexArray vl = vll.getVertexArray(i);
                g2d(ref vl);
            }
        }

        public static Vertex3Array gVllRegions(Vertex2Array loops, bool closedOnly)
        {
            return gVllRegions(loops, closedOnly, (int)lUnit.kMillimeter);
        }

        /// <summary>
        /// Groups outlines into regions: an outline inside an even number of others is an outer outline,
        /// one inside an odd number is a hole of the smallest outer outline around it.
        /// </summary>
        public static Vertex3Array gVllRegions(Vertex2Array loops, bool closedOnly, int unit)
        {
            var list = new List<VertexArray>();
            for (int i = 0; i < loops.len(); i++)
            {
                VertexArray l = loops.getVertexArray(i);
                if (!closedOnly || gVlChk(l))
                {
                    list.Add(l);
                }
            }
            var depth = list.Select(l => list.Count(o => o != l && gVlVlInside(l, o, true))).ToList();
            var regions = new Vertex3Array();
            var outers = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (depth[i] % 2 == 0)
                {
                    outers.Add(i);
                    regions.append(new Vertex2Array(list[i]));
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (depth[i] % 2 == 1)
                {
                    int best = -1;
                    for (int k = 0; k < outers.Count; k++)
                    {
                        int o = outers[k];
                        if (depth[o] == depth[i] - 1 && gVlVlInside(list[i], list[o], true)
                            && (best < 0 || Math.Abs(list[o].Area()) < Math.Abs(list[outers[best]].Area())))
                        {
                            best = k;
                        }
                    }
                    if (best >= 0)
                    {
                        regions.getVertex2Array(best).append(list[i]);
                    }
                }
            }
            return regions;
        }

        /// <summary>Whether the first outline lies inside the second (all its points).</summary>
        public static bool gVlVlInside(VertexArray inner, VertexArray outer, bool strict)
        {
            if (inner == null || outer == null || inner.len() == 0 || outer.len() == 0)
            {
                return false;
            }
            if (Math.Abs(inner.Area()) >= Math.Abs(outer.Area()))
            {
                return false;
            }
            return inner.Polygon().All(outer.Contains);
        }

        /// <summary>The rectangle around the outline, enlarged by the offset on each side.</summary>
        public static VertexArray gVlExtrect(VertexArray vl, double offset)
        {
            List<Point3d> points = vl.Polygon();
            if (points.Count == 0)
            {
                return new VertexArray();
            }
            double minX = points.Min(p => p.x) - offset, maxX = points.Max(p => p.x) + offset;
            double minY = points.Min(p => p.y) - offset, maxY = points.Max(p => p.y) + offset;
            var a = new Point3d(minX, minY);
            var b = new Point3d(maxX, minY);
            var c = new Point3d(maxX, maxY);
            var d = new Point3d(minX, maxY);
            return new VertexArray(new Vertex(a, b)).append(new Vertex(b, c)).append(new Vertex(c, d)).append(new Vertex(d, a));
        }
    }
}
