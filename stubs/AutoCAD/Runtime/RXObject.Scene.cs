// Stands in for the host's runtime object: the root of drawables and overrules, with its runtime class.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public partial class RXObject
    {
        public static RXClass GetClass(Type type) => RXClass.Of(type);

        public RXClass GetRXClass() => RXClass.Of(GetType());
    }
}
