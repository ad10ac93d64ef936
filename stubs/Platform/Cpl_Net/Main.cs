// Stands in for the platform's base library: the configuration store, message texts, system variables and units.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Cpl_Net
{
    public enum lUnit
    {
        kUnitless = 0,
        kInch = 1,
        kFeet = 2,
        kMillimeter = 4,
        mm = 4,
        wMillimeter = 4,
        kCentimeter = 5,
        kMeter = 6,
    }

    public enum lFormat
    {
        FormatScientific = 1,
        FormatDecimal = 2,
        FormatEngineering = 3,
        FormatArchitectural = 4,
        FormatFractional = 5,
    }

    public enum AngleUnit
    {
        Decimal = 0,
        DegreesMinutesSeconds = 1,
        Grad = 2,
        Radian = 3,
    }

    public static partial class Main
    {
        /// <summary>Configuration key of the application alias.</summary>
        public static readonly DataKey _DKCFG_ANWPFAD = new DataKey("_ANWPFAD");

        /// <summary>Configuration key of the user (the root of per-user settings).</summary>
        public static readonly DataKey _DKCFG_ANWNDR = new DataKey("_ANWNDR");

        /// <summary>Suffix of the palette-visibility key, after the user.</summary>
        public const string _DKCFG_PALETTES = "_PALETTES";

        private static readonly DataItem _Config = new DataItem();

        /// <summary>The message texts; a key without a text gives the caller's default.</summary>
        public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

        /// <summary>A copy of the configuration under the keys, or null.</summary>
        public static DataItem cfgGet(object keys)
        {
            return _Config.get(keys);
        }

        /// <summary>Reads a configuration value; a missing key leaves the value as it was and gives false.</summary>
        public static bool cfgGet<T>(object keys, ref T value)
        {
            return _Config.get(keys, ref value);
        }

        /// <summary>Writes a configuration value; null removes the key.</summary>
        public static void cfgSet(object keys, object value)
        {
            _Config.set(keys, value);
        }

        public static string msgGet(string key, string defaultText)
        {
            string text;
            return key != null && Texts.TryGetValue(key, out text) ? text : defaultText;
        }

        /// <summary>A host system variable; short integers come back as int.</summary>
        public static object acadGetVar(string name)
        {
            object value = Application.GetSystemVariable(name);
            return value is short s ? (int)s : value;
        }

        public static void acadSetVar(string name, object value)
        {
            Application.SetSystemVariable(name, value);
        }

        /// <summary>The drawing's unit, from INSUNITS.</summary>
        public static lUnit acadUnitGet()
        {
            object insunits = acadGetVar("INSUNITS");
            int code = insunits == null ? 4 : Convert.ToInt32(insunits);
            return Enum.IsDefined(typeof(lUnit), code) ? (lUnit)code : lUnit.kMillimeter;
        }

        public static bool acad_unit_imperial(lUnit unit)
        {
            return unit == lUnit.kInch || unit == lUnit.kFeet;
        }

        /// <summary>Converts the value from one unit to the other.</summary>
        public static void acad_unit_cv(ref double value, lUnit from, lUnit to)
        {
            value = value * Millimeters(from) / Millimeters(to);
        }

        private static double Millimeters(lUnit unit)
        {
            switch (unit)
            {
                case lUnit.kInch:
                    return 25.4;
                case lUnit.kFeet:
                    return 304.8;
                case lUnit.kCentimeter:
                    return 10.0;
                case lUnit.kMeter:
                    return 1000.0;
                default:
                    return 1.0;
            }
        }
    }

    /// <summary>The host application's window settings.</summary>
    public static partial class AppPtr
    {
        /// <summary>The drawing area's background colour as an OLE colour (black).</summary>
        public static int BgColor()
        {
            return System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
        }
    }

    /// <summary>A message text by key, with its default.</summary>
    public partial class Message
    {
        private readonly string _Key;
        private readonly string _Default;

        public Message(string key, string defaultText)
        {
            _Key = key;
            _Default = defaultText;
        }

        public string Text => Main.msgGet(_Key, _Default);

        public static implicit operator string(Message message) => message?.Text;

        public override string ToString() => Text;
    }

    /// <summary>The stack of open dialog windows, for the owner of the next one.</summary>
    public static partial class Dlg
    {
        private static readonly Stack<IntPtr> _Stack = new Stack<IntPtr>();

        public static void stackPush(IntPtr handle)
        {
            _Stack.Push(handle);
        }

        public static IntPtr stackPop()
        {
            return _Stack.Count > 0 ? _Stack.Pop() : IntPtr.Zero;
        }

        public static IntPtr stackPeek()
        {
            return _Stack.Count > 0 ? _Stack.Peek() : IntPtr.Zero;
        }
    }
}
