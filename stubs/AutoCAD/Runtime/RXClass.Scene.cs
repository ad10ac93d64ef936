// Stands in for the host's runtime class: one per .NET type.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public partial class RXClass
    {
        private static readonly Dictionary<Type, RXClass> _Classes = new Dictionary<Type, RXClass>();

        private RXClass(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        /// <summary>
        /// The .NET name, e.g. Line; AutoCAD gives the native AcDbLine.
        /// </summary>
        public string Name => Type.Name;

        internal static RXClass Of(Type type)
        {
            RXClass c;
            if (!_Classes.TryGetValue(type, out c))
            {
                c = new RXClass(type);
                _Classes[type] = c;
            }
            return c;
        }

        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
    }
}
