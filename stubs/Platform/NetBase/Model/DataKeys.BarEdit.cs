// Stands in for the platform's shared data keys: a definition's insertion unit and a bar's own definition data.
using Cpl_Net;

namespace NetBase.Model.General
{
    public static partial class DataKeys
    {
        /// <summary>The insertion unit of a definition (under its own values).</summary>
        public static readonly DataKey Insunit = new DataKey("INSUNIT");

        /// <summary>The definition data a bar carries itself.</summary>
        public static readonly DataKey Xr = new DataKey("XR");
    }
}
