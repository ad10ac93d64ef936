// Stands in for the host's graphics view: a camera (position, target, up, field size) and the drawables shown in it.
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class View : IDisposable
    {
        private readonly List<Drawable> _Drawables = new List<Drawable>();

        public Point3d Position { get; private set; } = new Point3d(0, 0, 1);

        public Point3d Target { get; private set; } = Point3d.Origin;

        public Vector3d UpVector { get; private set; } = Vector3d.YAxis;

        public double FieldWidth { get; private set; } = 100;

        public double FieldHeight { get; private set; } = 60;

        public VisualStyle VisualStyle { get; set; }

        internal Device Device { get; set; }

        public IReadOnlyList<Drawable> Drawables => _Drawables;

        /// <summary>World to view: the target at the origin, X to the right, Y up, Z toward the eye.</summary>
        public Matrix3d ViewingMatrix
        {
            get
            {
                Vector3d z = (Position - Target).GetNormal();
                Vector3d x = UpVector.CrossProduct(z).GetNormal();
                Vector3d y = z.CrossProduct(x);
                return Matrix3d.AlignCoordinateSystem(Target, x, y, z, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
            }
        }

        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        {
            Position = position;
            Target = target;
            UpVector = upVector;
            FieldWidth = fieldWidth;
            FieldHeight = fieldHeight;
        }

        /// <summary>A factor above 1 brings the scene closer (a smaller field).</summary>
        public void Zoom(double factor)
        {
            FieldWidth /= factor;
            FieldHeight /= factor;
        }

        /// <summary>Centres the box and sizes the field to it, keeping the field's ratio.</summary>
        public void ZoomExtents(Point3d min, Point3d max)
        {
            Point3d center = min + 0.5 * (max - min);
            Vector3d eye = Position - Target;
            Target = center;
            Position = center + eye;
            var box = new DatabaseServices.Extents3d(min, max);
            box.TransformBy(ViewingMatrix);
            double width = Math.Max(box.MaxPoint.X - box.MinPoint.X, 1e-9);
            double height = Math.Max(box.MaxPoint.Y - box.MinPoint.Y, 1e-9);
            double ratio = FieldWidth / FieldHeight;
            if (width / height > ratio)
            {
                height = width / ratio;
            }
            else
            {
                width = height * ratio;
            }
            FieldWidth = width;
            FieldHeight = height;
        }

        public void Add(Drawable drawable, Model model)
        {
            _Drawables.Add(drawable);
        }

        public void EraseAll()
        {
            _Drawables.Clear();
        }

        /// <summary>An image of the rectangle (its far corner included) in the device's background colour.</summary>
        public Bitmap GetSnapshot(Rectangle rectangle)
        {
            var image = new Bitmap(rectangle.Width + 1, rectangle.Height + 1);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Device?.BackgroundColor ?? System.Drawing.Color.Black);
            }
            return image;
        }

        internal void CopyFrom(View other)
        {
            SetView(other.Position, other.Target, other.UpVector, other.FieldWidth, other.FieldHeight);
        }

        public void Dispose()
        {
            _Drawables.Clear();
        }
    }
}
