// Stands in for the host's interned string.
using System.Collections.Generic;

namespace Autodesk.AutoCAD
{
    public sealed partial class UniqueString
    {
        private static readonly Dictionary<string, UniqueString> _Strings = new Dictionary<string, UniqueString>();

        private UniqueString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static UniqueString Intern(string value)
        {
            UniqueString s;
            if (!_Strings.TryGetValue(value, out s))
            {
                s = new UniqueString(value);
                _Strings[value] = s;
            }
            return s;
        }

        public override string ToString() => Value;
    }
}
