// Stands in for the host's object handle: the number that names an object within its drawing.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct Handle : IEquatable<Handle>
    {
        private readonly long _Value;

        public Handle(long value)
        {
            _Value = value;
        }

        public long Value => _Value;

        public bool Equals(Handle other) => _Value == other._Value;

        public override bool Equals(object obj) => obj is Handle h && Equals(h);

        public override int GetHashCode() => _Value.GetHashCode();

        public override string ToString() => _Value.ToString("X");
    }
}
