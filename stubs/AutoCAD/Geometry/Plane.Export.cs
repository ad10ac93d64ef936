// Stands in for the host's plane as a surface: its normal direction and its own coordinate system.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Plane : Surface
    {
        public bool IsNormalReversed { get; set; }

        /// <summary>The origin and two axes in the plane, right-handed about the normal.</summary>
        public CoordinateSystem3d GetCoordinateSystem()
        {
            CoordinateSystem3d axes = Matrix3d.PlaneToWorld(Normal).CoordinateSystem3d;
            return new CoordinateSystem3d(PointOnPlane, axes.Xaxis, axes.Yaxis);
        }
    }
}
