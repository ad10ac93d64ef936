// Stands in for the platform's bar-definition reader: which drawing objects a bar definition can take.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;

namespace Ath_CSharp.Models.BarDefEditor
{
    public partial class BarDefReader
    {
        /// <summary>A closed curve (polyline, circle, spline) or a block of them can be a bar's contour.</summary>
        public static bool IsAcceptableContourType(Ename ename)
        {
            Entity entity = EntityOf(ename);
            var curve = entity as Curve;
            return curve != null && curve.Closed && SelectionFilter.WildMatch(curve.DxfName, "LWPOLYLINE,POLYLINE,CIRCLE,SPLINE") || entity is BlockReference;
        }

        /// <summary>Platform objects, regions, curves and inserts can be added to a bar definition; bars themselves cannot.</summary>
        public static bool CanAddToBarDefinition(Ename ename)
        {
            Entity entity = EntityOf(ename);
            return entity != null && !SelectionFilter.WildMatch(entity.DxfName, "ATH_BAR") && (entity is Curve || SelectionFilter.WildMatch(entity.DxfName, "ATH*,CPL*,INSERT"));
        }

        private static Entity EntityOf(Ename ename)
        {
            if (Ename.isNullOrEmpty(ename))
            {
                return null;
            }
            var id = new ObjectId(new System.IntPtr(ename.e0));
            if (id.IsErased || !id.IsValid)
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
    }
}
