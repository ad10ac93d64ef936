// Stands in for the platform's preview drawing: the display lists it shows and its view matrices.
using System.Collections.Generic;
using Cpl_Net;

namespace PLATIUM.ViewModels.GdxFolder
{
    public partial class Gdx
    {
        private readonly List<GdxInterface> _DisplayLists = new List<GdxInterface>();

        public IReadOnlyList<GdxInterface> DisplayLists => _DisplayLists;

        public Matrix3d ViewMatrix { get; private set; }

        public Matrix3d ViewDirectionMatrix { get; private set; }

        /// <summary>Adds a display list; with replace, the earlier ones go.</summary>
        public void AddDisplayList(GdxInterface displayList, bool replace)
        {
            if (replace)
            {
                _DisplayLists.Clear();
            }
            if (displayList != null)
            {
                _DisplayLists.Add(displayList);
            }
        }

        public void viewMtxSet(Matrix3d matrix)
        {
            ViewMatrix = matrix;
        }

        public void viewDirectionMtxSet(Matrix3d matrix)
        {
            ViewDirectionMatrix = matrix;
        }
    }
}
