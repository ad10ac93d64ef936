// Stands in for the platform's preview control content: the display lists it draws.
using System.Collections.Generic;
using Cpl_Net;

namespace PLATIUM.ViewModels.GdxFolder
{
    public partial class Gdx
    {
        private readonly List<GdxInterface> _DisplayLists = new List<GdxInterface>();

        public IReadOnlyList<GdxInterface> DisplayLists => _DisplayLists;

        public void clear()
        {
            _DisplayLists.Clear();
        }

        public void AddDisplayList(GdxInterface displayList, bool fit = false)
        {
            _DisplayLists.Add(displayList);
        }
    }
}
