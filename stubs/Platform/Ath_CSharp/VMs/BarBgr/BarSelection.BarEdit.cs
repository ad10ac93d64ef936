// Stands in for the platform's bar chosen for the raster editor: the bar, its definition or norm data, and the entities that share it.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.VMs.BarBgr
{
    public partial class BarSelection
    {
        private BarSelection(Ename barId)
        {
            BarId = barId;
        }

        public Ename BarId { get; }
        public bool IsNormBar { get; private set; }

        /// <summary>The bar's object data.</summary>
        public DataItem GenData { get; private set; }

        /// <summary>The bar definition the bar uses, or null when the bar carries its definition itself.</summary>
        public Ename BarDefinitionId { get; private set; }

        /// <summary>The other entities of a norm bar (they get the same rasters).</summary>
        public IEnumerable<Ename> RelatedEntities { get; private set; } = new List<Ename>();

        /// <summary>
        /// The bar for the raster editor; null when it has nothing to place rasters on (a norm bar without object data,
        /// a bar without a definition of its own or by name).
        /// </summary>
        public static BarSelection Create(Ename bar)
        {
            DataItem data = ObjectStore.Data(bar);
            var selection = new BarSelection(bar) { IsNormBar = Cpl_Net.Main.normBarType(bar) };
            selection.GenData = data.get("GEN");
            if (selection.IsNormBar)
            {
                if (selection.GenData == null)
                {
                    return null;
                }
                Ename[] related = null;
                if (data.get("RELATED", ref related))
                {
                    selection.RelatedEntities = related;
                }
                return selection;
            }
            selection.GenData = selection.GenData ?? new DataItem();
            Ename definition = null;
            if (data.get("NAME", ref definition) && !Ename.isNullOrEmpty(definition))
            {
                selection.BarDefinitionId = definition;
                return selection;
            }
            return data.Find(NetBase.Model.General.DataKeys.Xr) != null ? selection : null;
        }
    }
}
