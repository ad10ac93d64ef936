// Stands in for the host's block insert: a block definition placed by a transformation.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockReference : Entity
    {
        private Point3d _Position;
        private Scale3d _Scale = new Scale3d(1, 1, 1);
        private double _Rotation;
        private Vector3d _Normal = Vector3d.ZAxis;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            _Position = position;
            BlockTableRecord = blockTableRecord;
        }

        internal BlockReference()
        {
        }

        /// <summary>The block by name (ids differ between drawings), then position, scale, rotation and normal.</summary>
        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            texts.Add(Name);
            Write(numbers, _Position);
            numbers.AddRange(new[] { _Scale.X, _Scale.Y, _Scale.Z, _Rotation });
            Write(numbers, _Normal);
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            string name = texts.Dequeue();
            _Position = ReadPoint(numbers);
            double[] v = Take(numbers, 4);
            _Scale = new Scale3d(v[0], v[1], v[2]);
            _Rotation = v[3];
            _Normal = ReadVector(numbers);
            var blocks = (BlockTable)Database.Lookup(Database.BlockTableId);
            BlockTableRecord = blocks[name];
        }

        protected override string DefaultDxfName => "INSERT";

        public ObjectId BlockTableRecord { get; set; }

        public string Name => (Database.Lookup(BlockTableRecord) as BlockTableRecord)?.Name ?? string.Empty;

        /// <summary>Block coordinates to world: scaled, rotated about the normal, placed at the position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var scaling = new Matrix3d(new double[] { _Scale.X, 0, 0, 0, 0, _Scale.Y, 0, 0, 0, 0, _Scale.Z, 0, 0, 0, 0, 1 });
                // The block definition's Origin (its base point) is not part of this matrix, so a
                // block whose base point is not at the origin lands shifted. AutoCAD maps the base
                // point onto Position.
                return Matrix3d.Displacement(_Position.GetAsVector()) * Matrix3d.PlaneToWorld(_Normal) * Matrix3d.Rotation(_Rotation, Vector3d.ZAxis, Point3d.Origin) * scaling;
            }
        }

        public override Matrix3d Ecs => BlockTransform;

        public Point3d Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        public Scale3d ScaleFactors
        {
            get { return _Scale; }
            set { _Scale = value; }
        }

        public double Rotation
        {
            get { return _Rotation; }
            set { _Rotation = value; }
        }

        public Vector3d Normal
        {
            get { return _Normal; }
            set { _Normal = value.GetNormal(); }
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
                    ext.TransformBy(BlockTransform);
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

        /// <summary>
        /// Moves, turns and scales the insert with the transformation: the scale grows by its uniform factor and
        /// a mirroring turns the X scale round; the rotation follows the transformed X axis.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            Matrix3d after = transform * BlockTransform;
            double det = transform.Determinant();
            double f = Math.Pow(Math.Abs(det), 1.0 / 3.0);
            _Scale = new Scale3d(_Scale.X * f * (det < 0 ? -1 : 1), _Scale.Y * f, _Scale.Z * f);
            _Position = Point3d.Origin.TransformBy(after);
            _Normal = _Normal.TransformBy(transform).GetNormal();
            Vector3d x = after.CoordinateSystem3d.Xaxis / _Scale.X;
            Vector3d inPlane = x.TransformBy(Matrix3d.WorldToPlane(_Normal));
            double a = Math.Atan2(inPlane.Y, inPlane.X);
            _Rotation = a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
