// Stands in for the platform's engine functions the bar editors call: the object dialog and the bar solid.
using System;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class LspFcn
    {
        /// <summary>The engine's object dialog: gives the object data back as accepted (a copy), null without data.</summary>
        public static DataItem athObjEdit(DataItem genData, int mode, IntPtr parent)
        {
            return genData?.Clone();
        }
    }

    /// <summary>Solid generation of the engine.</summary>
    public static partial class Ath
    {
        /// <summary>The bars whose raster solid was rebuilt, in order.</summary>
        public static readonly System.Collections.Generic.List<Ename> RebuiltBars = new System.Collections.Generic.List<Ename>();

        /// <summary>Rebuilds the bar's solid from its raster data: records the bar and the number of rasters it now carries.</summary>
        public static void BgrSolidBar(Ename bar)
        {
            DataItem data = ObjectStore.Data(bar);
            int rasters = 0;
            foreach (string key in new[] { "BGRS", "BGRE", "RASTER" })
            {
                rasters += data.Find(key)?.Count ?? 0;
            }
            data.set("SOLID_RASTERS", rasters);
            lock (RebuiltBars)
            {
                RebuiltBars.Add(bar);
            }
        }
    }
}
