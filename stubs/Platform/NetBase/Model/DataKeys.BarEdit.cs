// Stands in for the platform's data keys the bar editors read.
using Cpl_Net;

namespace NetBase.Model.General
{
    public static partial class DataKeys
    {
        /// <summary>The insertion unit of a definition.</summary>
        public static readonly DataKey Insunit = new DataKey("INSUNIT");

        /// <summary>The definition data a bar carries itself.</summary>
        public static readonly DataKey Xr = new DataKey("XR");
    }
}
