// Stands in for the host's drawable database entity: layer, colour, extents, transformation, highlighting.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Entity : DBObject
    {
        private string _DxfName;
        private Matrix3d _Placement = Matrix3d.Identity;

        public Entity()
        {
        }

        /// <summary>An entity of a kind the host has no class for here (a platform object), by its DXF name.</summary>
        public Entity(string dxfName)
        {
            _DxfName = dxfName;
        }

        /// <summary>The DXF name the selection filters test (group code 0).</summary>
        public string DxfName
        {
            get { return _DxfName ?? DefaultDxfName; }
            set { _DxfName = value; }
        }

        protected virtual string DefaultDxfName => "ENTITY";

        public string Layer { get; set; } = "0";

        public ObjectId LayerId
        {
            get
            {
                Database db = Database;
                if (db == null)
                {
                    return ObjectId.Null;
                }
                var table = (SymbolTable)Database.Lookup(db.LayerTableId);
                return table.Has(Layer) ? table[Layer] : ObjectId.Null;
            }
            set
            {
                var record = Database.Lookup(value) as SymbolTableRecord;
                if (record != null)
                {
                    Layer = record.Name;
                }
            }
        }

        public Colors.Color Color { get; set; } = Colors.Color.ByLayer;

        public int ColorIndex
        {
            get { return Color.ColorIndex; }
            set { Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)value); }
        }

        public Colors.Transparency Transparency { get; set; }

        public bool Visible { get; set; } = true;

        public bool IsHighlighted { get; private set; }

        public ObjectId BlockId => OwnerId;

        /// <summary>The entity's own coordinate system; a plain entity keeps the transformations given to it.</summary>
        public virtual Matrix3d Ecs => _Placement;

        /// <summary>The box around the entity; an entity without geometry has no extents.</summary>
        public virtual Extents3d GeometricExtents
        {
            get
            {
                List<Point3d> points = ExtentPoints().ToList();
                if (points.Count == 0)
                {
                    throw new InvalidOperationException("eNullExtents");
                }
                var ext = new Extents3d(points[0], points[0]);
                foreach (Point3d p in points)
                {
                    ext.AddPoint(p);
                }
                return ext;
            }
        }

        /// <summary>Points whose box is the entity's extents.</summary>
        protected virtual IEnumerable<Point3d> ExtentPoints()
        {
            yield return Point3d.Origin.TransformBy(_Placement);
        }

        public virtual void TransformBy(Matrix3d transform)
        {
            _Placement = transform * _Placement;
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }

        /// <summary>Writes the geometry for a drawing file (numbers and texts, read back in the same order).</summary>
        internal virtual void WriteGeometry(List<double> numbers, List<string> texts)
        {
            numbers.AddRange(_Placement.ToArray());
        }

        internal virtual void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            _Placement = new Matrix3d(Take(numbers, 16));
        }

        protected static double[] Take(Queue<double> numbers, int count)
        {
            var values = new double[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = numbers.Dequeue();
            }
            return values;
        }

        protected static void Write(List<double> numbers, Point3d p)
        {
            numbers.Add(p.X);
            numbers.Add(p.Y);
            numbers.Add(p.Z);
        }

        protected static void Write(List<double> numbers, Vector3d v)
        {
            numbers.Add(v.X);
            numbers.Add(v.Y);
            numbers.Add(v.Z);
        }

        protected static Point3d ReadPoint(Queue<double> numbers) => new Point3d(Take(numbers, 3));

        protected static Vector3d ReadVector(Queue<double> numbers) => new Vector3d(Take(numbers, 3));

        /// <summary>Marks the entity highlighted unless a highlight overrule takes the call.</summary>
        public void Highlight()
        {
            if (!Runtime.Overrule.HighlightBy(this, true))
            {
                IsHighlighted = true;
            }
        }

        public void Unhighlight()
        {
            if (!Runtime.Overrule.HighlightBy(this, false))
            {
                IsHighlighted = false;
            }
        }

        internal void SetHighlighted(bool highlighted)
        {
            IsHighlighted = highlighted;
        }

        /// <summary>An entity draws itself as one item of the drawing.</summary>
        protected override bool SubWorldDraw(WorldDraw worldDraw)
        {
            worldDraw?.Drawn.Add(this);
            return true;
        }

        protected override void SubViewportDraw(ViewportDraw viewportDraw)
        {
            viewportDraw?.Drawn.Add(this);
        }
    }
}
