// Stands in for the host's block insert: a block definition placed by a transformation.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockReference : Entity
    {
        private Matrix3d _Transform = Matrix3d.Identity;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            _Transform = Matrix3d.Displacement(position.GetAsVector());
            BlockTableRecord = blockTableRecord;
        }

        protected override string DefaultDxfName => "INSERT";

        public ObjectId BlockTableRecord { get; set; }

        public string Name => (Database.Lookup(BlockTableRecord) as BlockTableRecord)?.Name ?? string.Empty;

        public Matrix3d BlockTransform
        {
            get { return _Transform; }
            set { _Transform = value; }
        }

        public override Matrix3d Ecs => _Transform;

        public Point3d Position
        {
            get { return Point3d.Origin.TransformBy(_Transform); }
            set { Rebuild(value, ScaleFactors, Rotation); }
        }

        /// <summary>The lengths of the transformed axes; a mirroring makes X negative.</summary>
        public Scale3d ScaleFactors
        {
            get
            {
                CoordinateSystem3d cs = _Transform.CoordinateSystem3d;
                double sx = cs.Xaxis.Length * (_Transform.Determinant() < 0 ? -1 : 1);
                double sz = new Vector3d(_Transform[0, 2], _Transform[1, 2], _Transform[2, 2]).Length;
                return new Scale3d(sx, cs.Yaxis.Length, sz);
            }
            set { Rebuild(Position, value, Rotation); }
        }

        /// <summary>The angle of the X axis in the XY plane.</summary>
        public double Rotation
        {
            get
            {
                Vector3d x = _Transform.CoordinateSystem3d.Xaxis;
                if (_Transform.Determinant() < 0)
                {
                    x = -x;
                }
                double a = Math.Atan2(x.Y, x.X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
            set { Rebuild(Position, ScaleFactors, value); }
        }

        public Vector3d Normal => _Transform.CoordinateSystem3d.Zaxis.GetNormal();

        private void Rebuild(Point3d position, Scale3d scale, double rotation)
        {
            var scaling = new Matrix3d(new double[] { scale.X, 0, 0, 0, 0, scale.Y, 0, 0, 0, 0, scale.Z, 0, 0, 0, 0, 1 });
            _Transform = Matrix3d.Displacement(position.GetAsVector()) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) * scaling;
        }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            var block = Database.Lookup(BlockTableRecord) as BlockTableRecord;
            bool any = false;
            if (block != null)
            {
                foreach (ObjectId id in block)
                {
                    var entity = Database.Lookup(id) as Entity;
                    Extents3d ext;
                    try
                    {
                        ext = entity.GeometricExtents;
                    }
                    catch (InvalidOperationException)
                    {
                        continue;
                    }
                    ext.TransformBy(_Transform);
                    any = true;
                    yield return ext.MinPoint;
                    yield return ext.MaxPoint;
                }
            }
            if (!any)
            {
                yield return Position;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            _Transform = transform * _Transform;
        }
    }
}
