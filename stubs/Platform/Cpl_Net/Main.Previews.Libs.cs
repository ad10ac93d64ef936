// Stands in for the platform's preview drawing functions: each gives a display list derived from the object and parameters it draws.
using System;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>Draws the object's preview: a display list of the object and its parameters.</summary>
        public static GdxInterface gdx_image_obj(DataItem obj, DataItem parm)
        {
            string type = null;
            obj?.get("TYPE", ref type);
            return new GdxInterface(type ?? "OBJ", obj, parm);
        }

        /// <summary>Draws the preview of a definition of the type.</summary>
        public static GdxInterface gdx_image_by_type(string type, DtaFilePointer source, DtaFilePointer parm)
        {
            return new GdxInterface(type, source?.get(null), parm?.get(null));
        }

        public static GdxInterface gdx_image_esheet(Ename key, DataItem parm)
        {
            return new GdxInterface("ESHEET", ObjectOrRecord(key), parm);
        }

        public static GdxInterface gdx_image_esheet(string key, DataItem parm)
        {
            string[] path = RefPath(key, true);
            return new GdxInterface("ESHEET", path == null ? null : cfgGet(path), parm);
        }

        /// <summary>Draws the raster preview of the object and parameters under "*RASTER_PARM*".</summary>
        public static GdxInterface gdx_image_raster()
        {
            return new GdxInterface("RASTER", cfgGet(new[] { "*RASTER_PARM*", "OBJ" }), cfgGet(new[] { "*RASTER_PARM*", "PARM" }));
        }

        /// <summary>The edge object's drawable form: its data with TYPE EDGE.</summary>
        public static DataItem edgeCalc(DataItem edge)
        {
            DataItem result = edge?.Clone() ?? new DataItem();
            result.set("TYPE", "EDGE");
            return result;
        }

        /// <summary>A bar's default preview parameters: its PARM, or none.</summary>
        public static DataItem barParm0(DtaFilePointer bar)
        {
            return bar?.get("PARM");
        }

        /// <summary>The vertex list of a seal: a square of its WIDTH (1 by default).</summary>
        public static VertexArray sealVl(DataItem seal)
        {
            double width = 1.0;
            seal?.get("WIDTH", ref width);
            var vl = new VertexArray();
            foreach (var p in new[] { new Point3d(0, 0, 0), new Point3d(width, 0, 0), new Point3d(width, width, 0), new Point3d(0, width, 0) })
            {
                vl.append(new Vertex(p, Point3d.kOrigin));
            }
            return vl;
        }

        /// <summary>Completes a sheet's vertex list (VL): a line of its LENGTH and THICK.</summary>
        public static bool objVlCompl(DataItem obj)
        {
            if (obj == null)
            {
                return false;
            }
            double length = 1.0;
            double thick = 0.0;
            obj.get("LENGTH", ref length);
            obj.get("THICK", ref thick);
            var vl = new VertexArray();
            vl.append(new Vertex(new Point3d(0, 0, 0), Point3d.kOrigin));
            vl.append(new Vertex(new Point3d(length, thick, 0), Point3d.kOrigin));
            obj.set("VL", vl);
            return true;
        }

        private static DataItem ObjectOrRecord(Ename en)
        {
            using (DtaFilePointer fp = DtaFilePointer.open(DtaType.Ename, DtaFilePointer.kRead, en))
            {
                return fp.get(null);
            }
        }
    }
}
