// Stands in for the platform's engine functions of the assembly editor: edit objects, object kinds, solids, previews, screwed joints, regions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Cpl_Net
{
    public static partial class Main
    {
        private const string _KeyType = "TYPE";
        private const string _KeyGen = "GEN";

        private static readonly Dictionary<string, Ename> _EditObjects = new Dictionary<string, Ename>(StringComparer.OrdinalIgnoreCase);
        private static long _NextEngineId = 1L << 40;

        /// <summary>The platform's LISP programs load with the platform.</summary>
        private static readonly bool _LispProgramsLoaded = LispPrograms.Load();

        /// <summary>A new name for an engine object that is not a drawing entity (edit objects, library records).</summary>
        public static Ename NewEngineObject()
        {
            return new Ename(++_NextEngineId);
        }

        /// <summary>The engine's edit object of the type; false when there is none.</summary>
        public static bool editObj(ref Ename editObject, string type)
        {
            return editObj(ref editObject, type, false);
        }

        /// <summary>The engine's edit object of the type; with create, a new empty one when there is none.</summary>
        public static bool editObj(ref Ename editObject, string type, bool create)
        {
            Ename id;
            if (!_EditObjects.TryGetValue(type, out id))
            {
                if (!create)
                {
                    return false;
                }
                id = NewEngineObject();
                _EditObjects[type] = id;
                using (DtaFilePointer p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, id))
                {
                    p.set(new DataKey("", _KeyType), type);
                }
            }
            editObject = new Ename(id.e0);
            return true;
        }

        /// <summary>Forgets the edit object of the type (the engine's end of an edit).</summary>
        public static void editObjRelease(string type)
        {
            _EditObjects.Remove(type);
        }

        private static string Kind(Ename e)
        {
            string kind = null;
            DataItem data = DtaFilePointer.Record(DtaType.ObjectExpr, e, false);
            return data != null && data.get(_KeyType, ref kind) ? kind : null;
        }

        public static bool bgrType(Ename e) => Kind(e) == "BGR";

        public static bool barType(Ename e) => Kind(e) == "BAR";

        public static bool panelType(Ename e) => Kind(e) == "PANEL";

        public static bool normBarType(Ename e) => Kind(e) == "NORMBAR";

        /// <summary>Whether the entity belongs to a screwed joint; gives the joint's base entity.</summary>
        public static bool scordType(Ename e, ref Ename scordBase)
        {
            if (Kind(e) != "SCORD")
            {
                return false;
            }
            Ename b = null;
            DtaFilePointer.Record(DtaType.ObjectExpr, e, false).get("BASE", ref b);
            scordBase = Ename.isNullOrEmpty(b) ? e : b;
            return true;
        }

        /// <summary>The drawing entity of the name, or null.</summary>
        private static Entity EntityOf(Ename e)
        {
            if (Ename.isNullOrEmpty(e))
            {
                return null;
            }
            var id = new ObjectId(new IntPtr(e.e0));
            if (!id.IsValid || id.IsErased)
            {
                return null;
            }
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                var entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                tr.Commit();
                return entity;
            }
        }

        /// <summary>The entity's object type name (its DXF name).</summary>
        public static bool objectType(Ename e, ref string type)
        {
            Entity entity = EntityOf(e);
            if (entity == null)
            {
                return false;
            }
            type = entity.DxfName;
            return true;
        }

        /// <summary>The drawing's insert unit (the same as the drawing unit).</summary>
        public static lUnit acad_insunit()
        {
            return acadUnitGet();
        }

        /// <summary>The entity's own transformation (object to world): its data's MTX, else its coordinate system.</summary>
        public static Matrix3d gEMtx(Ename e)
        {
            Matrix3d m = null;
            DataItem data = DtaFilePointer.Record(DtaType.ObjectExpr, e, false);
            if (data != null && data.get("MTX", ref m) && m != null)
            {
                return new Matrix3d(m);
            }
            var result = new Matrix3d();
            Entity entity = EntityOf(e);
            if (entity != null)
            {
                double[] ecs = entity.Ecs.ToArray();
                for (int i = 0; i < 16; i++)
                {
                    result[i / 4, i % 4] = ecs[i];
                }
            }
            return result;
        }

        /// <summary>The entity's outline as a polygon (its data's VL, else the curve's points), or null.</summary>
        public static VertexArray gEVl(Ename e)
        {
            VertexArray vl = null;
            DataItem data = DtaFilePointer.Record(DtaType.ObjectExpr, e, false);
            if (data != null && data.get("VL", ref vl) && vl != null)
            {
                return vl.copy();
            }
            var points = new List<Autodesk.AutoCAD.Geometry.Point3d>();
            switch (EntityOf(e))
            {
                case Polyline polyline:
                    for (int i = 0; i < polyline.NumberOfVertices; i++)
                    {
                        points.Add(polyline.GetPoint3dAt(i));
                    }
                    break;
                case Curve curve:
                    points.Add(curve.StartPoint);
                    points.Add(curve.EndPoint);
                    break;
                default:
                    return null;
            }
            return new VertexArray(points.Select(p => new Point3d(p.X, p.Y, p.Z)));
        }

        /// <summary>Whether the polygon can be used as a contour.</summary>
        public static bool gVlChk(VertexArray vl)
        {
            return vl != null && vl.len() >= 2;
        }

        /// <summary>Flattens the polygon into the XY plane.</summary>
        public static void g2d(ref VertexArray vl)
        {
            vl = new VertexArray(vl.Points.Select(p => new Point3d(p.x, p.y, 0.0)));
        }

        /// <summary>
        /// Makes regions of the contours: each closed contour is an outline, a contour lying inside another's box
        /// becomes a hole of the smallest one around it; open contours are dropped.
        /// </summary>
        public static Vertex3Array gVllRegions(Vertex2Array contours)
        {
            var result = new Vertex3Array();
            if (contours == null)
            {
                return result;
            }
            var closed = new List<Tuple<VertexArray, Point3d, Point3d>>();
            for (int i = 0; i < contours.len(); i++)
            {
                VertexArray c = contours.getVertexArray(i);
                if (!c.isClosed())
                {
                    continue;
                }
                var one = new Vertex2Array();
                one.append(c);
                Point3d min = null, max = null;
                one.extents(ref min, ref max);
                closed.Add(Tuple.Create(c, min, max));
            }
            Func<Tuple<VertexArray, Point3d, Point3d>, Tuple<VertexArray, Point3d, Point3d>, bool> inside = (a, b) =>
                a != b && a.Item2.x >= b.Item2.x && a.Item2.y >= b.Item2.y && a.Item3.x <= b.Item3.x && a.Item3.y <= b.Item3.y;
            Func<Tuple<VertexArray, Point3d, Point3d>, double> area = t => (t.Item3.x - t.Item2.x) * (t.Item3.y - t.Item2.y);
            var regions = new Dictionary<Tuple<VertexArray, Point3d, Point3d>, Vertex2Array>();
            foreach (var c in closed.Where(c => !closed.Any(o => inside(c, o))))
            {
                var region = new Vertex2Array();
                region.append(c.Item1);
                regions[c] = region;
            }
            foreach (var hole in closed.Where(c => !regions.ContainsKey(c)))
            {
                var owner = regions.Keys.Where(o => inside(hole, o)).OrderBy(area).First();
                regions[owner].append(hole.Item1);
            }
            foreach (Vertex2Array region in regions.Values)
            {
                result.append(region);
            }
            return result;
        }

        /// <summary>The contours of region data: every polygon stored in it.</summary>
        public static Vertex2Array regionVll(DataItem regionData)
        {
            var result = new Vertex2Array();
            CollectContours(regionData, result);
            return result;
        }

        private static void CollectContours(DataItem node, Vertex2Array result)
        {
            if (node == null)
            {
                return;
            }
            switch (node.Value)
            {
                case VertexArray vl:
                    result.append(vl);
                    break;
                case Vertex2Array v2:
                    result.append(v2);
                    break;
                case Vertex3Array v3:
                    for (int i = 0; i < v3.len(); i++)
                    {
                        result.append(v3.getVertex2Array(i));
                    }
                    break;
            }
            foreach (var child in node.Children)
            {
                CollectContours(child.Value, result);
            }
        }

        /// <summary>
        /// Builds the assembly's solids into the block: one solid per part of the data in the object's record, placed
        /// by the part's placement converted to the target unit (listed in the block's record under SOLIDS).
        /// </summary>
        public static void bgrSolid2(Ename dataObject, Ename block, lUnit unit)
        {
            DataItem data = DtaFilePointer.Record(DtaType.ObjectExpr, dataObject, false) ?? new DataItem();
            lUnit from = lUnit.kMillimeter;
            data.get(new DataKey("", "INSUNIT"), ref from);
            double factor = 1.0;
            acad_unit_cv(ref factor, from, unit);
            var solids = new DataItem();
            object[] keys = null;
            data.getKeyList(ref keys);
            foreach (object key in keys)
            {
                if (key is string name && name.Length == 0)
                {
                    continue;
                }
                DataItem part = data.get(new DataKey(key));
                Matrix3d m = null;
                if (!part.get("MTX", ref m) || m == null)
                {
                    m = new Matrix3d();
                }
                Vector3d t = m.translation().scale(factor);
                m = new Matrix3d(m).setTranslation(t);
                var solid = new DataItem();
                solid.set(_KeyType, part.get(_KeyType)?.Value);
                solid.set("MTX", m);
                solids.set(new DataKey(key), solid);
            }
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.Block, DtaFilePointer.kReadWrite, block))
            {
                p.set("SOLIDS", solids);
                p.set("INSUNIT", unit);
            }
            var blockId = new ObjectId(new IntPtr(block.e0));
            using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
            {
                var record = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForWrite);
                foreach (var solid in solids.Children)
                {
                    Matrix3d m = null;
                    solid.Value.get("MTX", ref m);
                    var entity = new Entity("3DSOLID");
                    entity.TransformBy(new Autodesk.AutoCAD.Geometry.Matrix3d(Enumerable.Range(0, 16).Select(i => m[i / 4, i % 4]).ToArray()));
                    record.AppendEntity(entity);
                    tr.AddNewlyCreatedDBObject(entity, true);
                }
                tr.Commit();
            }
        }

        /// <summary>The assembly preview: a display list of the data, drawn with the parameters.</summary>
        public static GdxInterface gdx_image_by_type(string type, DtaFilePointer data, DtaFilePointer parameters)
        {
            return new GdxInterface(type, data.get(null), parameters.get(null));
        }

        /// <summary>Whether standard-part data describes a screwed joint; gives its part keys.</summary>
        public static bool normScordp(DataItem data, ref string[] keys)
        {
            string[] stack = null;
            if (data == null || !data.get("STACK", ref stack) || stack == null || !stack.Contains("SCORD"))
            {
                return false;
            }
            data.getKeyList(ref keys);
            return true;
        }

        /// <summary>Standard-part data as screwed-joint edit data.</summary>
        public static DataItem normScord(DataItem data, bool withControl)
        {
            DataItem result = data.Clone();
            result.set(new DataKey("", _KeyType), "SCORD");
            if (withControl)
            {
                result.set(new DataKey("", "CONTROL"), true);
            }
            return result;
        }

        /// <summary>The screwed joint in the edit object, as assembly part data; null when it holds none.</summary>
        public static DataItem bgrScordFromObj(Ename editObject)
        {
            DataItem data = DtaFilePointer.Record(DtaType.ObjectExpr, editObject, false);
            if (data == null || data.Count == 0)
            {
                return null;
            }
            DataItem result = data.Clone();
            result.remove("");
            result.set(_KeyType, "SCORD");
            lUnit unit = acadUnitGet();
            data.get(new DataKey("", "INSUNIT"), ref unit);
            result.set("INSUNIT", unit);
            return result;
        }

        /// <summary>Writes screwed-joint part data into the edit object.</summary>
        public static void bgrScordToObj(DataItem data, Ename editObject)
        {
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, editObject))
            {
                DataItem copy = data.Clone();
                copy.remove(_KeyType);
                copy.set(new DataKey("", _KeyType), "SCORD");
                p.set(null, copy);
            }
        }

        /// <summary>Converts the lengths of screwed-joint data (LEN, CLAMP) into the unit.</summary>
        public static void normScordUnitConvert(DataItem data, lUnit unit)
        {
            if (data == null)
            {
                return;
            }
            lUnit from = unit;
            data.get("INSUNIT", ref from);
            foreach (string key in new[] { "LEN", "CLAMP" })
            {
                double value = 0;
                if (data.get(key, ref value))
                {
                    acad_unit_cv(ref value, from, unit);
                    data.set(key, value);
                }
            }
            data.set("INSUNIT", unit);
        }

        /// <summary>
        /// Analyses a screwed joint: one entry per entity (0 the base, then the cords) with the entity's part
        /// data under BT, the entity under E and the entities above it under ABOVE.
        /// </summary>
        public static DataItem scordAnalyse(Ename scordBase, Ename[] cords)
        {
            DataItem baseData = DtaFilePointer.Record(DtaType.ObjectExpr, scordBase, false);
            if (baseData == null)
            {
                return null;
            }
            var result = new DataItem();
            var entities = new List<Ename> { scordBase };
            entities.AddRange(cords ?? new Ename[0]);
            for (int i = 0; i < entities.Count; i++)
            {
                DataItem data = DtaFilePointer.Record(DtaType.ObjectExpr, entities[i], false) ?? new DataItem();
                result.set(new DataKey(i, "BT"), data.get(_KeyGen) ?? new DataItem());
                result.set(new DataKey(i, "E"), entities[i]);
                Ename[] above = null;
                if (data.get("ABOVE", ref above) && above != null)
                {
                    result.set(new DataKey(i, "ABOVE"), above);
                }
            }
            return result;
        }

        internal static string Invariant(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
