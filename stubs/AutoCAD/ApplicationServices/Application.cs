// Stands in for the host's application: documents, system variables, main window, modal windows, LISP invocation.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public partial class Application
    {
        /// <summary>
        /// Fixed starting values stand in for the variables that AutoCAD reads from the session and
        /// the current drawing.
        /// </summary>
        private static readonly Dictionary<string, object> _SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "LUNITS", (short)2 },
            { "LUPREC", (short)4 },
            { "AUNITS", (short)0 },
            { "AUPREC", (short)0 },
            { "UNDOCTL", (short)5 },
            { "INSUNITS", (short)4 },
            { "MEASUREMENT", (short)1 },
            { "WSCURRENT", "Drafting & Annotation" },
            { "DWGPREFIX", "" },
            { "DWGNAME", "Drawing1.dwg" },
            { "CLAYER", "0" },
            { "CMDACTIVE", (short)0 },
            { "CVPORT", (short)2 },
            { "DISPLAYVIEWCUBEIN2D", (short)1 },
        };

        /// <summary>LISP functions the host knows by name: the plug-in's and the platform's.</summary>
        public static readonly Dictionary<string, Func<ResultBuffer, object>> LispFunctions =
            new Dictionary<string, Func<ResultBuffer, object>>(StringComparer.OrdinalIgnoreCase);

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static MainWindow MainWindow { get; } = new MainWindow();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        public static event SystemVariableChangingEventHandler SystemVariableChanging;

        public static object GetSystemVariable(string name)
        {
            object value;
            // An unknown name gives null in this stub, whereas AutoCAD throws for a system
            // variable it does not know.
            return _SystemVariables.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Any name is accepted and stored here, including new names and read-only ones such as
        /// DWGNAME, where AutoCAD rejects both.
        /// </summary>
        public static void SetSystemVariable(string name, object value)
        {
            SystemVariableChanging?.Invoke(null, new SystemVariableChangingEventArgs(name));
            object current;
            // A variable keeps its type: a value given as another number type is converted to it.
            _SystemVariables[name] = _SystemVariables.TryGetValue(name, out current) && current != null && value is IConvertible && !(current is string) && current.GetType() != value.GetType()
                ? Convert.ChangeType(value, current.GetType(), System.Globalization.CultureInfo.InvariantCulture)
                : value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
        }

        /// <summary>Calls a LISP function by name with its arguments (the first value is the name).</summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            TypedValue[] values = args == null ? new TypedValue[0] : args.AsArray();
            if (values.Length == 0)
            {
                throw new ArgumentException("no function name");
            }
            Func<ResultBuffer, object> function;
            if (!LispFunctions.TryGetValue(Convert.ToString(values[0].Value), out function))
            {
                throw new InvalidOperationException("no function " + values[0].Value);
            }
            var rest = new ResultBuffer();
            for (int i = 1; i < values.Length; i++)
            {
                rest.Add(values[i]);
            }
            return ResultBuffer.FromLisp(function(values.Length > 1 ? rest : null));
        }

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window)
        {
            // The owner handle is ignored in this stub, unlike AutoCAD, which shows the window
            // modal to that owner.
            return window.ShowDialog();
        }

        public static bool? ShowModalWindow(System.Windows.Window window)
        {
            return window.ShowDialog();
        }

        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form form)
        {
            return form.ShowDialog();
        }
    }

    /// <summary>The host's main window; the handle is a small number, not a real window.</summary>
    public partial class MainWindow
    {
        public IntPtr Handle { get; } = new IntPtr(1);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The same application seen through the older namespace.</summary>
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Core.MainWindow MainWindow => Core.Application.MainWindow;

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);

        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window) => Core.Application.ShowModalWindow(owner, window);

        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form form) => Core.Application.ShowModalDialog(form);
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
    public delegate void SystemVariableChangingEventHandler(object sender, SystemVariableChangingEventArgs e);
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; }
        public bool Changed { get; }
    }

    public class SystemVariableChangingEventArgs : EventArgs
    {
        public SystemVariableChangingEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; }
    }
}
