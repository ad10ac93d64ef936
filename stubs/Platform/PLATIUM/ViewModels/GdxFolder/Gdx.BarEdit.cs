// Stands in for the platform's preview image: display lists, points and outlines drawn in it, and their extents.
using System.Collections.Generic;
using Cpl_Net;

namespace PLATIUM.ViewModels.GdxFolder
{
    public partial class Gdx
    {
        public enum color
        {
            red = 1,
            magenta1 = 6,
            magenta2 = 216,
        }

        /// <summary>The outlines drawn, each with its flags.</summary>
        public List<KeyValuePair<int, VertexArray>> Outlines { get; } = new List<KeyValuePair<int, VertexArray>>();

        /// <summary>The points drawn, each with its flags.</summary>
        public List<KeyValuePair<int, Point3d>> Points { get; } = new List<KeyValuePair<int, Point3d>>();

        public void clear()
        {
            _DisplayLists.Clear();
            Outlines.Clear();
            Points.Clear();
        }

        /// <summary>Adds the display list and draws its outlines.</summary>
        public void AddDisplayList(GdxInterface displayList)
        {
            AddDisplayList(displayList, false);
            if (displayList == null)
            {
                return;
            }
            foreach (VertexArray vl in displayList.Outlines)
            {
                Outlines.Add(new KeyValuePair<int, VertexArray>(0, new VertexArray(vl)));
            }
        }

        public void imagePt(object layer, int flags, Point3d point)
        {
            Points.Add(new KeyValuePair<int, Point3d>(flags, new Point3d(point)));
        }

        /// <summary>Draws the point placed by the matrix.</summary>
        public void imagePt(object layer, int flags, Point3d point, object style, Matrix3d matrix)
        {
            Points.Add(new KeyValuePair<int, Point3d>(flags, new Point3d(point).transformBy(matrix)));
        }

        public void imageVl(object layer, int flags, VertexArray vl)
        {
            Outlines.Add(new KeyValuePair<int, VertexArray>(flags, new VertexArray(vl)));
        }

        /// <summary>The extents of everything drawn (zero when nothing is).</summary>
        public bool extmaxGet(ref Point3d min, ref Point3d max)
        {
            bool any = false;
            double x0 = 0, y0 = 0, x1 = 0, y1 = 0;
            void Add(Point3d p)
            {
                if (!any)
                {
                    x0 = x1 = p.x;
                    y0 = y1 = p.y;
                    any = true;
                    return;
                }
                x0 = System.Math.Min(x0, p.x);
                y0 = System.Math.Min(y0, p.y);
                x1 = System.Math.Max(x1, p.x);
                y1 = System.Math.Max(y1, p.y);
            }
            foreach (var o in Outlines)
            {
                for (int i = 0; i < o.Value.len(); i++)
                {
                    Add(o.Value.getVertex(i).p1);
                    Add(o.Value.getVertex(i).p2);
                }
            }
            foreach (var p in Points)
            {
                Add(p.Value);
            }
            min = new Point3d(x0, y0, 0);
            max = new Point3d(x1, y1, 0);
            return any;
        }
    }
}
