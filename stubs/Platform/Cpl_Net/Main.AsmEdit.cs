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


        /// <summary>The platform's LISP programs load with the platform.</summary>
        private static readonly bool _LispProgramsLoaded = LispPrograms.Load();

        private static string Kind(Ename e)
        {
            string kind = null;
            return !Ename.isNullOrEmpty(e) && ObjectStore.Data(e).get(_KeyType, ref kind) ? kind : null;
        }

        public static bool bgrType(Ename e) => Kind(e) == "BGR";

        public static bool panelType(Ename e) => Kind(e) == "PANEL";

        /// <summary>Whether the entity belongs to a screwed joint; gives the joint's base entity.</summary>
        public static bool scordType(Ename e, ref Ename scordBase)
        {
            if (Kind(e) != "SCORD")
            {
                return false;
            }
            Ename b = null;
            ObjectStore.Data(e).get("BASE", ref b);
            scordBase = Ename.isNullOrEmpty(b) ? e : b;
            return true;
        }

        /// <summary>The entity's outline (its data's VL, else the curve's segments), or null.</summary>
        public static VertexArray gEVl(Ename e)
        {
            VertexArray vl = null;
            DataItem data = RecordOf(e, false);
            if (data != null && data.get("VL", ref vl) && vl != null)
            {
                return new VertexArray(vl);
            }
            var points = new List<Autodesk.AutoCAD.Geometry.Point3d>();
            bool closed = false;
            switch (HostObject(e))
            {
                case Polyline polyline:
                    for (int i = 0; i < polyline.NumberOfVertices; i++)
                    {
                        points.Add(polyline.GetPoint3dAt(i));
                    }
                    closed = polyline.Closed;
                    break;
                case Curve curve:
                    points.Add(curve.StartPoint);
                    points.Add(curve.EndPoint);
                    break;
                default:
                    return null;
            }
            var result = new VertexArray();
            int segments = closed ? points.Count : points.Count - 1;
            for (int i = 0; i < segments; i++)
            {
                Autodesk.AutoCAD.Geometry.Point3d a = points[i], b = points[(i + 1) % points.Count];
                result.append(new Vertex(new Point3d(a.X, a.Y, a.Z), new Point3d(b.X, b.Y, b.Z)));
            }
            return result;
        }

        /// <summary>Makes regions of the closed outlines (an outline inside another is its hole).</summary>
        public static Vertex3Array gVllRegions(Vertex2Array contours)
        {
            return gVllRegions(contours ?? new Vertex2Array(), true);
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
        /// by the part's placement converted to the target unit, a part marked V3D in its own frame (listed in the block's record under SOLIDS).
        /// </summary>
        public static void bgrSolid2(Ename dataObject, Ename block, lUnit unit)
        {
            DataItem data = RecordOf(dataObject, false) ?? new DataItem();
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
                bool ownFrame = false;
                part.get("V3D", ref ownFrame);
                if (ownFrame || !part.get("MTX", ref m) || m == null)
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
            DataItem data = RecordOf(editObject, false);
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
            DataItem baseData = RecordOf(scordBase, false);
            if (baseData == null)
            {
                return null;
            }
            var result = new DataItem();
            var entities = new List<Ename> { scordBase };
            entities.AddRange(cords ?? new Ename[0]);
            for (int i = 0; i < entities.Count; i++)
            {
                DataItem data = RecordOf(entities[i], false) ?? new DataItem();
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

        private static DataItem RecordOf(Ename e, bool create)
        {
            return !Ename.isNullOrEmpty(e) && (create || ObjectStore.HasData(e)) ? ObjectStore.Data(e) : null;
        }

        internal static string Invariant(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
