// Stands in for the platform's IFC reader: the faceted solids of an IFC (STEP) file as coloured meshes, placed as their products are.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PLATIUM.GeometryModel.Geometry;
using PLATIUM.NetMath;

namespace PLATIUM.GeometryModel.Reader.Impl
{
    public partial class IfcReader : IIfcReader
    {
        private Dictionary<long, KeyValuePair<string, List<object>>> _Records;

        /// <summary>A reference to another record (#n).</summary>
        private struct Ref
        {
            public long Id;
        }

        public SurfaceData Read(string fileName, Action<int> progress, CancellationToken cancellationToken)
        {
            _Records = Parse(File.ReadAllText(fileName));
            var data = new SurfaceData();

            // the colour of each styled shape
            var colors = new Dictionary<long, System.Drawing.Color>();
            foreach (var styled in _Records.Where(r => r.Value.Key == "IFCSTYLEDITEM"))
            {
                if (styled.Value.Value[0] is Ref item)
                {
                    System.Drawing.Color? color = StyleColor(styled.Value.Value[1]);
                    if (color.HasValue)
                    {
                        colors[item.Id] = color.Value;
                    }
                }
            }

            // each product's shapes, placed where the product is
            var products = _Records.Where(r => r.Value.Value.Count > 6 && r.Value.Value[6] is Ref && Name(((Ref)r.Value.Value[6]).Id) == "IFCPRODUCTDEFINITIONSHAPE").ToList();
            int done = 0;
            foreach (var product in products)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                double[] placement = Placement(product.Value.Value[5]);
                foreach (Ref representation in List(Attribute(((Ref)product.Value.Value[6]).Id, 2)).OfType<Ref>())
                {
                    foreach (Ref item in List(Attribute(representation.Id, 3)).OfType<Ref>())
                    {
                        if (Name(item.Id) != "IFCFACETEDBREP")
                        {
                            continue;
                        }
                        System.Drawing.Color color;
                        if (!colors.TryGetValue(item.Id, out color))
                        {
                            color = System.Drawing.Color.White;
                        }
                        data.Meshes.Add(BrepMesh(item.Id, placement, color));
                    }
                }
                done++;
                progress?.Invoke(done * 100 / products.Count);
            }
            return data;
        }

        /// <summary>The shell's faces over shared vertices: each face's outer loop, its holes joined to it by a cut walked there and back.</summary>
        private Mesh BrepMesh(long brepId, double[] placement, System.Drawing.Color color)
        {
            var mesh = new Mesh();
            var vertexIndex = new Dictionary<long, int>();
            Ref shell = (Ref)Attribute(brepId, 0);
            foreach (Ref face in List(Attribute(shell.Id, 0)).OfType<Ref>())
            {
                List<Ref> bounds = List(Attribute(face.Id, 0)).OfType<Ref>().ToList();
                Ref outer = bounds.FirstOrDefault(b => Name(b.Id) == "IFCFACEOUTERBOUND");
                if (outer.Id == 0)
                {
                    outer = bounds.FirstOrDefault();
                }
                if (outer.Id == 0)
                {
                    continue;
                }
                List<int> indices = BoundIndices(mesh, vertexIndex, outer, placement);
                foreach (Ref hole in bounds.Where(b => b.Id != outer.Id))
                {
                    List<int> inner = BoundIndices(mesh, vertexIndex, hole, placement);
                    // the cut joins the nearest vertices of the two loops
                    int i = 0, j = 0;
                    for (int a = 0; a < indices.Count; a++)
                    {
                        for (int b = 0; b < inner.Count; b++)
                        {
                            if (Distance(mesh, indices[a], inner[b]) < Distance(mesh, indices[i], inner[j]))
                            {
                                i = a;
                                j = b;
                            }
                        }
                    }
                    indices = indices.Take(i + 1).Concat(inner.Skip(j)).Concat(inner.Take(j + 1)).Concat(indices.Skip(i)).ToList();
                }
                mesh.Faces.Add(new Face(indices, color));
            }
            return mesh;
        }

        /// <summary>The vertices of the bound's loop in the bound's direction, added to the mesh where new.</summary>
        private List<int> BoundIndices(Mesh mesh, Dictionary<long, int> vertexIndex, Ref bound, double[] placement)
        {
            Ref loop = (Ref)Attribute(bound.Id, 0);
            List<Ref> points = List(Attribute(loop.Id, 0)).OfType<Ref>().ToList();
            if (Attribute(bound.Id, 1) is bool orientation && !orientation)
            {
                points.Reverse();
            }
            var indices = new List<int>();
            foreach (Ref point in points)
            {
                int index;
                if (!vertexIndex.TryGetValue(point.Id, out index))
                {
                    double[] c = List(Attribute(point.Id, 0)).Select(Convert.ToDouble).ToArray();
                    double[] p = Transform(placement, c[0], c[1], c.Length > 2 ? c[2] : 0.0);
                    index = mesh.Vertices.Count;
                    mesh.Vertices.Add(new Point3D(p[0], p[1], p[2]));
                    vertexIndex.Add(point.Id, index);
                }
                indices.Add(index);
            }
            return indices;
        }

        private static double Distance(Mesh mesh, int a, int b)
        {
            Point3D p = mesh.Vertices[a], q = mesh.Vertices[b];
            return Math.Sqrt((p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y) + (p.Z - q.Z) * (p.Z - q.Z));
        }

        /// <summary>The surface colour of the first surface style, its alpha from the transparency.</summary>
        private System.Drawing.Color? StyleColor(object styles)
        {
            foreach (Ref assignment in List(styles).OfType<Ref>())
            {
                foreach (Ref surfaceStyle in List(Attribute(assignment.Id, 0)).OfType<Ref>().Where(s => Name(s.Id) == "IFCSURFACESTYLE"))
                {
                    foreach (Ref rendering in List(Attribute(surfaceStyle.Id, 2)).OfType<Ref>())
                    {
                        if (!(Attribute(rendering.Id, 0) is Ref colour) || Name(colour.Id) != "IFCCOLOURRGB")
                        {
                            continue;
                        }
                        double transparency = Attribute(rendering.Id, 1) is double t ? t : 0.0;
                        return System.Drawing.Color.FromArgb(
                            Channel(1.0 - transparency),
                            Channel(Convert.ToDouble(Attribute(colour.Id, 1))),
                            Channel(Convert.ToDouble(Attribute(colour.Id, 2))),
                            Channel(Convert.ToDouble(Attribute(colour.Id, 3))));
                    }
                }
            }
            return null;
        }

        private static int Channel(double ratio) => Math.Max(0, Math.Min(255, (int)Math.Round(ratio * 255)));

        /// <summary>The placement as a row-major 3x4 matrix, the chain of relative placements applied.</summary>
        private double[] Placement(object placement)
        {
            double[] m = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 };
            var seen = new HashSet<long>();
            while (placement is Ref local && Name(local.Id) == "IFCLOCALPLACEMENT" && seen.Add(local.Id))
            {
                m = Multiply(Axis(Attribute(local.Id, 1)), m);
                placement = Attribute(local.Id, 0);
            }
            return m;
        }

        /// <summary>The matrix of an axis placement: its location, its Z axis and its X direction.</summary>
        private double[] Axis(object axis)
        {
            if (!(axis is Ref a) || Name(a.Id) != "IFCAXIS2PLACEMENT3D")
            {
                return new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 };
            }
            double[] o = List(Attribute(((Ref)Attribute(a.Id, 0)).Id, 0)).Select(Convert.ToDouble).ToArray();
            double[] z = Attribute(a.Id, 1) is Ref zr ? Unit(List(Attribute(zr.Id, 0)).Select(Convert.ToDouble).ToArray()) : new double[] { 0, 0, 1 };
            double[] x = Attribute(a.Id, 2) is Ref xr ? List(Attribute(xr.Id, 0)).Select(Convert.ToDouble).ToArray() : (Math.Abs(z[0]) < 0.9 ? new double[] { 1, 0, 0 } : new double[] { 0, 1, 0 });
            // X made perpendicular to Z, Y completing the right hand
            double d = x[0] * z[0] + x[1] * z[1] + x[2] * z[2];
            x = Unit(new[] { x[0] - d * z[0], x[1] - d * z[1], x[2] - d * z[2] });
            double[] y = { z[1] * x[2] - z[2] * x[1], z[2] * x[0] - z[0] * x[2], z[0] * x[1] - z[1] * x[0] };
            return new[] { x[0], y[0], z[0], o[0], x[1], y[1], z[1], o[1], x[2], y[2], z[2], o.Length > 2 ? o[2] : 0.0 };
        }

        private static double[] Unit(double[] v)
        {
            double l = Math.Sqrt(v.Sum(c => c * c));
            return l == 0 ? v : v.Select(c => c / l).ToArray();
        }

        private static double[] Multiply(double[] a, double[] b)
        {
            var r = new double[12];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i * 4 + j] = a[i * 4] * b[j] + a[i * 4 + 1] * b[4 + j] + a[i * 4 + 2] * b[8 + j] + (j == 3 ? a[i * 4 + 3] : 0.0);
                }
            }
            return r;
        }

        private static double[] Transform(double[] m, double x, double y, double z) => new[]
        {
            m[0] * x + m[1] * y + m[2] * z + m[3],
            m[4] * x + m[5] * y + m[6] * z + m[7],
            m[8] * x + m[9] * y + m[10] * z + m[11],
        };

        private string Name(long id)
        {
            KeyValuePair<string, List<object>> record;
            return _Records.TryGetValue(id, out record) ? record.Key : null;
        }

        private object Attribute(long id, int index)
        {
            KeyValuePair<string, List<object>> record;
            return _Records.TryGetValue(id, out record) && index < record.Value.Count ? record.Value[index] : null;
        }

        private static IEnumerable<object> List(object value) => value as List<object> ?? new List<object>();

        #region Reading the file

        /// <summary>The DATA section's records: #n=NAME(attributes).</summary>
        private static Dictionary<long, KeyValuePair<string, List<object>>> Parse(string text)
        {
            var records = new Dictionary<long, KeyValuePair<string, List<object>>>();
            int data = text.IndexOf("DATA;", StringComparison.Ordinal);
            if (data < 0)
            {
                throw new InvalidDataException("no DATA section");
            }
            int pos = data + 5;
            while (true)
            {
                int hash = text.IndexOf('#', pos);
                int end = text.IndexOf("ENDSEC;", pos, StringComparison.Ordinal);
                if (hash < 0 || (end >= 0 && end < hash))
                {
                    break;
                }
                pos = hash + 1;
                long id = ReadNumber(text, ref pos);
                Skip(text, ref pos);
                if (text[pos] != '=')
                {
                    throw new InvalidDataException("no record at #" + id);
                }
                pos++;
                Skip(text, ref pos);
                int nameStart = pos;
                while (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')
                {
                    pos++;
                }
                string name = text.Substring(nameStart, pos - nameStart).ToUpperInvariant();
                Skip(text, ref pos);
                List<object> attributes = name.Length == 0 ? new List<object>() : (List<object>)ReadValue(text, ref pos);
                records[id] = new KeyValuePair<string, List<object>>(name, attributes);
                pos = text.IndexOf(';', pos) + 1;
            }
            return records;
        }

        private static void Skip(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private static long ReadNumber(string text, ref int pos)
        {
            int start = pos;
            while (pos < text.Length && char.IsDigit(text[pos]))
            {
                pos++;
            }
            return long.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
        }

        /// <summary>One value: a list, a reference, a text, an enumeration, a number, $ or *, or a typed value (its value).</summary>
        private static object ReadValue(string text, ref int pos)
        {
            Skip(text, ref pos);
            char c = text[pos];
            if (c == '(')
            {
                pos++;
                var list = new List<object>();
                Skip(text, ref pos);
                if (text[pos] == ')')
                {
                    pos++;
                    return list;
                }
                while (true)
                {
                    list.Add(ReadValue(text, ref pos));
                    Skip(text, ref pos);
                    if (text[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    pos++;
                    return list;
                }
            }
            if (c == '#')
            {
                pos++;
                return new Ref { Id = ReadNumber(text, ref pos) };
            }
            if (c == '\'')
            {
                var sb = new StringBuilder();
                pos++;
                while (true)
                {
                    if (text[pos] == '\'')
                    {
                        if (pos + 1 < text.Length && text[pos + 1] == '\'')
                        {
                            sb.Append('\'');
                            pos += 2;
                            continue;
                        }
                        pos++;
                        return sb.ToString();
                    }
                    sb.Append(text[pos++]);
                }
            }
            if (c == '.')
            {
                int end = text.IndexOf('.', pos + 1);
                string e = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return e == "T" ? (object)true : e == "F" ? (object)false : e;
            }
            if (c == '$' || c == '*')
            {
                pos++;
                return null;
            }
            if (char.IsLetter(c))
            {
                while (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')
                {
                    pos++;
                }
                var typed = (List<object>)ReadValue(text, ref pos);
                return typed.Count > 0 ? typed[0] : null;
            }
            Match m = Regex.Match(text.Substring(pos, Math.Min(64, text.Length - pos)), @"^[-+]?\d*(\.\d*)?([eE][-+]?\d+)?");
            pos += m.Length;
            return m.Value.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0
                ? (object)double.Parse(m.Value, CultureInfo.InvariantCulture)
                : long.Parse(m.Value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
