// Stands in for the platform's data keys: joining keys.
namespace Cpl_Net
{
    public partial class DataKey
    {
        public static DataKey concat(DataKey a, DataKey b) => new DataKey(a, b);

        public static DataKey concat(DataKey a, string b) => new DataKey(a, b);
    }

    /// <summary>Keys the platform's objects share.</summary>
    public static partial class DataKeys
    {
        /// <summary>The root of an object's own values.</summary>
        public static DataKey Empty => new DataKey("");

        /// <summary>The insertion unit of a definition.</summary>
        public static DataKey Insunit => new DataKey("INSUNIT");

        /// <summary>The definition data a bar carries itself.</summary>
        public static DataKey Xr => new DataKey("XR");
    }
}
