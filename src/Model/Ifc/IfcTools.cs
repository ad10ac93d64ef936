/*
 * Helpers for building IFC data: a static list shared by every call caches one IfcCartesianPoint
 * per distinct coordinate, and a color converter maps 0–255 channels to IFC's 0–1 range. The cache
 * outlives any one model, so ResetTempDictionaries is to be called before filling another model;
 * otherwise a lookup can return a point created in the earlier model.
 */
using Cpl_Net;
using Xbim.Ifc;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.MeasureResource;
using Xbim.Ifc.PresentationResource;
using Xbim.XbimExtensions;

namespace RalvoNor.Model.Ifc
{
    public static class IfcTools
    {
        static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Pt3d, IfcCartesianPoint>> _ptsCartesianPoints = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Pt3d, IfcCartesianPoint>>();

        internal static IfcCartesianPoint GetCartesianPoint(IModel model, Point3d cplPt)
        {
            return GetCartesianPoint(model, cplPt.x, cplPt.y, cplPt.z);
        }

        /// <summary>
        /// Returns one shared IfcCartesianPoint per point (equal within the tolerance of Pt3d), so the
        /// IFC data holds each distinct point once. Each lookup scans the whole list.
        /// </summary>
        internal static IfcCartesianPoint GetCartesianPoint(IModel model, double x, double y, double z)
        {
            Pt3d pt = new Pt3d(x, y, z);
            IfcCartesianPoint result = null;

            // ищем есть ли уже такая вершина
            if (!_ptsCartesianPoints.Exists((System.Collections.Generic.KeyValuePair<Pt3d, IfcCartesianPoint> p) => p.Key == pt))
            {
                // если вершины не существует - создаем новую
                result = model.New<IfcCartesianPoint>(cartesianPoint =>
                {
                    cartesianPoint.X = x;
                    cartesianPoint.Y = y;
                    cartesianPoint.Z = z;
                });
                // сохраняем
                _ptsCartesianPoints.Add(new System.Collections.Generic.KeyValuePair<Pt3d, IfcCartesianPoint>(pt, result));
            }
            else
            {

                // A second scan finds the match; equality is Pt3d's tolerance test, so the stored
                // point may differ slightly from x, y, z and keeps its own coordinates.
                result = _ptsCartesianPoints.Find((System.Collections.Generic.KeyValuePair<Pt3d, IfcCartesianPoint> p) => p.Key == pt).Value;

            }

            return result;
        }

        internal static void ResetTempDictionaries()
        {
            if (_ptsCartesianPoints != null)
            {
                _ptsCartesianPoints.Clear();
            }
        }

        internal static bool ToIfcColor(Cpl_Net.Color cplColor, ref IfcColourRgb ifcColor)
        {
            // Returns false and changes nothing when either color is null.
            if (ifcColor == null)
            {
                return false;
            }

            if (cplColor == null)
            {
                return false;
            }

            // Each channel is divided by 255, so 255 gives 1.0 and 128 gives about 0.502; the
            // object passed in is filled, not replaced.
            ifcColor.Red = cplColor.Red / 255.0f;
            ifcColor.Green = cplColor.Green / 255.0f;
            ifcColor.Blue = cplColor.Blue / 255.0f;

            return true;
        }
    }
}
