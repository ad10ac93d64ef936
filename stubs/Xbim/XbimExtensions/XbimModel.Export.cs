// Stands in for the IFC toolkit's in-memory model: the entities created in it, saved as an IFC (ISO 10303-21) file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Xbim.XbimExtensions
{
    public partial class XbimModel : IModel, IDisposable
    {
        private readonly List<PersistIfcEntity> _Instances = new List<PersistIfcEntity>();

        public IReadOnlyList<PersistIfcEntity> Instances => _Instances;

        /// <summary>
        /// Creates entities with no transaction open; the toolkit's model throws when New is called
        /// outside a transaction.
        /// </summary>
        public T New<T>(Action<T> init) where T : PersistIfcEntity, new()
        {
            var entity = new T();
            _Instances.Add(entity);
            entity.EntityLabel = _Instances.Count;
            init?.Invoke(entity);
            return entity;
        }

        public T New<T>() where T : PersistIfcEntity, new() => New<T>(null);

        /// <summary>Writes the model as an IFC2X3 file.</summary>
        public void SaveAs(string fileName, string author, string originatingSystem)
        {
            using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                writer.NewLine = "\n";
                writer.WriteLine("ISO-10303-21;");
                writer.WriteLine("HEADER;");
                writer.WriteLine("FILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');");
                writer.WriteLine("FILE_NAME(" + Text(Path.GetFileName(fileName)) + "," + Text(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture))
                    + ",(" + Text(author ?? "") + "),(''),'Xbim'," + Text(originatingSystem ?? "") + ",'');");
                writer.WriteLine("FILE_SCHEMA(('IFC2X3'));");
                writer.WriteLine("ENDSEC;");
                writer.WriteLine("DATA;");
                foreach (PersistIfcEntity entity in _Instances)
                {
                    var line = new StringBuilder();
                    line.Append('#').Append(entity.EntityLabel).Append('=').Append(entity.IfcTypeName).Append('(');
                    bool first = true;
                    foreach (object value in entity.StepAttributes())
                    {
                        if (!first)
                        {
                            line.Append(',');
                        }
                        first = false;
                        Append(line, value);
                    }
                    line.Append(");");
                    writer.WriteLine(line.ToString());
                }
                writer.WriteLine("ENDSEC;");
                writer.WriteLine("END-ISO-10303-21;");
            }
        }

        private void Append(StringBuilder line, object value)
        {
            switch (value)
            {
                case null:
                    line.Append('$');
                    break;
                case PersistIfcEntity entity:
                    if (entity.EntityLabel <= 0 || entity.EntityLabel > _Instances.Count || _Instances[(int)entity.EntityLabel - 1] != entity)
                    {
                        throw new InvalidOperationException(entity.IfcTypeName + " is not an entity of this model");
                    }
                    line.Append('#').Append(entity.EntityLabel);
                    break;
                case string s:
                    line.Append(Text(s));
                    break;
                case bool b:
                    line.Append(b ? ".T." : ".F.");
                    break;
                case double d:
                    line.Append(Real(d));
                    break;
                case float f:
                    line.Append(Real(f));
                    break;
                case int _:
                case long _:
                    line.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case StepEnum e:
                    line.Append('.').Append(e.Name).Append('.');
                    break;
                case StepTypedValue t:
                    line.Append(t.TypeName).Append('(');
                    Append(line, t.Value);
                    line.Append(')');
                    break;
                case IEnumerable list:
                    line.Append('(');
                    bool first = true;
                    foreach (object item in list)
                    {
                        if (!first)
                        {
                            line.Append(',');
                        }
                        first = false;
                        Append(line, item);
                    }
                    line.Append(')');
                    break;
                default:
                    if (value == StepEnum.Derived)
                    {
                        line.Append('*');
                        break;
                    }
                    throw new ArgumentException("no IFC value for " + value.GetType().Name);
            }
        }

        /// <summary>A real with at least one decimal: 2 gives "2.", 0.5 gives "0.5", 1E-07 gives "1.E-07".</summary>
        internal static string Real(double value)
        {
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            int e = s.IndexOf('E');
            string mantissa = e < 0 ? s : s.Substring(0, e);
            if (mantissa.IndexOf('.') < 0)
            {
                mantissa += ".";
            }
            return e < 0 ? mantissa : mantissa + s.Substring(e);
        }

        /// <summary>A string in quotes; quotes and backslashes doubled, other than printable ASCII as \X2\hhhh\X0\.</summary>
        internal static string Text(string value)
        {
            var sb = new StringBuilder("'");
            int i = 0;
            while (i < value.Length)
            {
                char c = value[i];
                if (c >= 32 && c < 127)
                {
                    sb.Append(c == '\'' ? "''" : c == '\\' ? "\\\\" : c.ToString());
                    i++;
                    continue;
                }
                sb.Append("\\X2\\");
                while (i < value.Length && (value[i] < 32 || value[i] >= 127))
                {
                    sb.Append(((int)value[i]).ToString("X4"));
                    i++;
                }
                sb.Append("\\X0\\");
            }
            return sb.Append('\'').ToString();
        }

        /// <summary>
        /// Does nothing; the toolkit's model closes its store when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
