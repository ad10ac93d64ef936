// Stands in for the host's point entity.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBPoint : Entity
    {
        public DBPoint()
        {
        }

        public DBPoint(Point3d position)
        {
            Position = position;
        }

        public Point3d Position { get; set; }

        protected override string DefaultDxfName => "POINT";

        /// <summary>
        /// Fixed to the identity in this stub, whereas AutoCAD's point derives it from its normal.
        /// </summary>
        public override Matrix3d Ecs => Matrix3d.Identity;

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            yield return Position;
        }

        public override void TransformBy(Matrix3d transform)
        {
            Position = Position.TransformBy(transform);
        }
    }
}
