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

        /// <summary>The edit object of the type; with create, a missing one is made (empty) and kept as the type's edited object.</summary>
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

        /// <summary>The object's type: the platform's TYPE for its objects, else the host entity's kind (INSERT, LWPOLYLINE, ...).</summary>
        public static bool objectType(Ename id, ref string type)
        {
            string platformType = null;
            if (ObjectStore.Data(id).get("TYPE", ref platformType))
            {
                type = platformType;
                return true;
            }
            object obj = HostObject(id);
            if (obj == null)
            {
                return false;
            }
            switch (obj.GetType().Name)
            {
                case "BlockReference":
                    type = "INSERT";
                    break;
                case "Polyline":
                    type = "LWPOLYLINE";
                    break;
                case "DBPoint":
                    type = "POINT";
                    break;
                default:
                    type = obj.GetType().Name.ToUpperInvariant();
                    break;
            }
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
            return !Ename.isNullOrEmpty(id) && ObjectStore.Data(id).get("TYPE", ref type) ? type : null;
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
            if (ObjectStore.Data(id).get("MTX", ref mtx))
            {
                return new Matrix3d(mtx);
            }
            return HostPlacement(HostObject(id));
        }

        /// <summary>TEMP until the host's entities arrive.</summary>
        private static Matrix3d HostPlacement(object obj)
        {
            return new Matrix3d();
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
