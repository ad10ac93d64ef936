// The host's part: loads the plug-in as NETLOAD does, opens one drawing, runs typed commands and LISP calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Host
{
    public static class Program
    {
        private static readonly Dictionary<string, MethodInfo> _Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Tuple<Document, Type>, object> _Instances = new Dictionary<Tuple<Document, Type>, object>();

        public static int Main(string[] args)
        {
            string plugin = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalvoNor.dll");
            Assembly assembly = Assembly.LoadFrom(plugin);
            var apps = new List<IExtensionApplication>();
            foreach (Type type in SafeTypes(assembly).Where(IsExtensionApplication))
            {
                Run("initialize " + type.Name, () =>
                {
                    var app = (IExtensionApplication)Activator.CreateInstance(type);
                    apps.Add(app);
                    app.Initialize();
                });
            }
            // Initialize runs here before this drawing is opened, while NETLOAD in AutoCAD runs
            // inside an already open drawing, so a plug-in's Initialize sees no opened drawing
            // here.
            CoreApp.DocumentManager.Add("Drawing1.dwg");
            Register(assembly);
            // the platform's LISP programs beside the plug-in are loaded with it
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies().Where(r => File.Exists(Path.Combine(Path.GetDirectoryName(assembly.Location), r.Name + ".dll"))))
            {
                Quietly(() => Register(Assembly.Load(reference)));
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith(">"))
                {
                    Editor.Answers.Enqueue(ParseAnswer(line.Substring(1).Trim()));
                }
                else if (line.StartsWith("("))
                {
                    // Only LispEnded is raised for the expression, while AutoCAD also raises
                    // LispWillStart before it evaluates one. Arguments reach the function as read
                    // and are not evaluated: (f (g)) passes the list (g) as data, where AutoCAD
                    // would first call g.
                    Run(line, () => Console.WriteLine(ToLisp(CoreApp.Invoke(ToResultBuffer(Lisp.Parse(line))))));
                    Run("LispEnded", () => CoreApp.DocumentManager.MdiActiveDocument?.RaiseLispEnded());
                }
                else
                {
                    Run(line, () => RunCommand(line));
                }
            }
            foreach (IExtensionApplication app in apps)
            {
                Run("terminate", app.Terminate);
            }
            return 0;
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null && t.IsPublic);
            }
        }

        private static bool IsExtensionApplication(Type type)
        {
            try
            {
                return typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>Finds the commands and LISP functions of the plug-in's public classes.</summary>
        private static void Register(Assembly assembly)
        {
            foreach (Type type in SafeTypes(assembly))
            {
                MethodInfo[] methods;
                try
                {
                    methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                }
                catch (TypeLoadException)
                {
                    continue; // a view class: WPF does not load here
                }
                foreach (MethodInfo method in methods)
                {
                    MethodInfo m = method;
                    Quietly(() =>
                    {
                        foreach (CommandMethodAttribute cmd in m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                        {
                            _Commands[cmd.GlobalName] = m;
                        }
                        foreach (LispFunctionAttribute fn in m.GetCustomAttributes(typeof(LispFunctionAttribute), false))
                        {
                            CoreApp.LispFunctions[fn.GlobalName] = rb => m.Invoke(Target(m), m.GetParameters().Length == 0 ? null : new object[] { rb });
                        }
                    });
                }
            }
        }

        /// <summary>One object of the command class per document, made on first use.</summary>
        private static object Target(MethodInfo method)
        {
            if (method.IsStatic)
            {
                return null;
            }
            var key = Tuple.Create(CoreApp.DocumentManager.MdiActiveDocument, method.DeclaringType);
            object target;
            if (!_Instances.TryGetValue(key, out target))
            {
                target = Activator.CreateInstance(method.DeclaringType);
                _Instances[key] = target;
            }
            return target;
        }

        private static void RunCommand(string name)
        {
            MethodInfo method;
            if (!_Commands.TryGetValue(name, out method))
            {
                Console.WriteLine("; unknown command: " + name);
                return;
            }
            Document doc = CoreApp.DocumentManager.MdiActiveDocument;
            doc.RaiseCommandWillStart(name);
            method.Invoke(Target(method), null);
            doc.RaiseCommandEnded(name);
            doc.Editor.RaiseEnteringQuiescentState();
        }

        /// <summary>Members that name a type which cannot load here (WPF under Mono) are no entries.</summary>
        private static void Quietly(Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception)
            {
            }
        }

        private static void Run(string what, Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Console.WriteLine("; " + what + ": " + e.GetType().FullName + ": " + e.Message);
            }
        }

        /// <summary>A prompt answer: a number, a point "x,y[,z]", "cancel", "none", or text.</summary>
        private static object ParseAnswer(string text)
        {
            if (text.Equals("cancel", StringComparison.OrdinalIgnoreCase))
            {
                return PromptStatus.Cancel;
            }
            if (text.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                return PromptStatus.None;
            }
            return text;
        }

        private static ResultBuffer ToResultBuffer(object form)
        {
            var rb = new ResultBuffer();
            foreach (object item in (List<object>)form)
            {
                AddValue(rb, item);
            }
            return rb;
        }

        private static void AddValue(ResultBuffer rb, object item)
        {
            switch (item)
            {
                case List<object> list when list.Count == 0:
                    rb.Add(new TypedValue((int)LispDataType.Nil));
                    break;
                case List<object> list:
                    rb.Add(new TypedValue((int)LispDataType.ListBegin));
                    foreach (object o in list)
                    {
                        AddValue(rb, o);
                    }
                    rb.Add(new TypedValue((int)LispDataType.ListEnd));
                    break;
                case string s:
                    rb.Add(new TypedValue((int)LispDataType.Text, s));
                    break;
                case int i when i >= short.MinValue && i <= short.MaxValue:
                    rb.Add(new TypedValue((int)LispDataType.Int16, (short)i));
                    break;
                case int i:
                    rb.Add(new TypedValue((int)LispDataType.Int32, i));
                    break;
                case double d:
                    rb.Add(new TypedValue((int)LispDataType.Double, d));
                    break;
                case Lisp.Symbol sym when sym.Name.Equals("T", StringComparison.OrdinalIgnoreCase):
                    rb.Add(new TypedValue((int)LispDataType.T_atom));
                    break;
                case Lisp.Symbol sym when sym.Name.Equals("nil", StringComparison.OrdinalIgnoreCase):
                    rb.Add(new TypedValue((int)LispDataType.Nil));
                    break;
                case Lisp.Symbol sym:
                    rb.Add(new TypedValue((int)LispDataType.Text, sym.Name));
                    break;
            }
        }

        /// <summary>Prints LISP values; list brackets nest.</summary>
        private static string ToLisp(ResultBuffer rb)
        {
            if (rb == null)
            {
                return "nil";
            }
            var sb = new StringBuilder();
            TypedValue[] values = rb.AsArray();
            bool list = values.Length > 1;
            if (list)
            {
                sb.Append('(');
            }
            bool first = true;
            foreach (TypedValue v in values)
            {
                if (v.TypeCode == (short)LispDataType.ListEnd)
                {
                    sb.Append(')');
                    first = false;
                    continue;
                }
                if (!first && sb[sb.Length - 1] != '(')
                {
                    sb.Append(' ');
                }
                first = false;
                switch ((LispDataType)v.TypeCode)
                {
                    case LispDataType.ListBegin:
                        sb.Append('(');
                        break;
                    case LispDataType.Nil:
                        sb.Append("nil");
                        break;
                    case LispDataType.T_atom:
                        sb.Append('T');
                        break;
                    case LispDataType.Text:
                        sb.Append('"').Append(Convert.ToString(v.Value).Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
                        break;
                    case LispDataType.Double:
                        // Reals print with up to twelve decimals, so pi gives 3.14159265359, where
                        // the AutoCAD command line shows six significant digits, 3.14159.
                        sb.Append(((double)v.Value).ToString("0.0###########", CultureInfo.InvariantCulture));
                        break;
                    case LispDataType.ObjectId:
                        sb.Append("<Entity name: ").Append(((ObjectId)v.Value).OldId.ToString("x")).Append('>');
                        break;
                    default:
                        sb.Append(Convert.ToString(v.Value, CultureInfo.InvariantCulture));
                        break;
                }
            }
            if (list)
            {
                sb.Append(')');
            }
            return sb.ToString();
        }
    }

    /// <summary>Reads one LISP form: lists, strings, integers, reals and symbols.</summary>
    internal static class Lisp
    {
        internal class Symbol
        {
            public Symbol(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        public static object Parse(string text)
        {
            int pos = 0;
            return Read(text, ref pos);
        }

        private static object Read(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
            if (pos >= text.Length)
            {
                throw new FormatException("unexpected end of input");
            }
            char c = text[pos];
            if (c == '(')
            {
                pos++;
                var list = new List<object>();
                while (true)
                {
                    while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    {
                        pos++;
                    }
                    if (pos >= text.Length)
                    {
                        throw new FormatException("missing )");
                    }
                    if (text[pos] == ')')
                    {
                        pos++;
                        return list;
                    }
                    list.Add(Read(text, ref pos));
                }
            }
            if (c == '"')
            {
                var sb = new StringBuilder();
                pos++;
                while (pos < text.Length && text[pos] != '"')
                {
                    // A backslash keeps only the next character as typed, so the escape \n reads
                    // as the letter n, unlike AutoLISP, where \n is a newline.
                    if (text[pos] == '\\' && pos + 1 < text.Length)
                    {
                        pos++;
                    }
                    sb.Append(text[pos++]);
                }
                pos++;
                return sb.ToString();
            }
            int start = pos;
            // A quote mark has no meaning here: in (f '(1 2)) the token stops at the bracket, so '
            // reads as a symbol of its own and is passed as text ahead of the list, unlike
            // AutoLISP, where '(1 2) is one quoted list.
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != '(' && text[pos] != ')')
            {
                pos++;
            }
            string token = text.Substring(start, pos - start);
            int i;
            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                return i;
            }
            double d;
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return new Symbol(token);
        }
    }
}
