// Stands in for the platform's data attached to drawing objects.

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>The platform's data attached to a drawing object (live).</summary>
        internal static DataItem ObjectData(Ename en) => ObjectStore.Data(en);
    }
}
