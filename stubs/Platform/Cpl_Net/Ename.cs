// Stands in for the platform's entity name: the host's object id as a number.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Cpl_Net
{
    public partial class Ename : IEquatable<Ename>
    {
        /// <summary>The host's old object id.</summary>
        public long e0;

        public Ename()
        {
        }

        public Ename(long oldId)
        {
            e0 = oldId;
        }

        public Ename(ObjectId id)
        {
            e0 = id.OldIdPtr.ToInt64();
        }

        public void fromOldId(long oldId)
        {
            e0 = oldId;
        }

        public bool isNull() => e0 == 0;

        public static bool isNullOrEmpty(Ename ename) => ename == null || ename.isNull();

        public bool Equals(Ename other) => other != null && other.e0 == e0;

        public override bool Equals(object obj) => Equals(obj as Ename);

        public override int GetHashCode() => e0.GetHashCode();

        public override string ToString() => "<Ename " + e0.ToString("x") + ">";
    }
}
