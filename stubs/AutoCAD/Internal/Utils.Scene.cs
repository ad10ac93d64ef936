// Stands in for the host's internal helpers: focus on the drawing, select objects.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        /// <summary>How often the drawing got the focus.</summary>
        public static int FocusCount { get; private set; }

        public static void SetFocusToDwgView()
        {
            FocusCount++;
        }

        /// <summary>Makes the objects the active drawing's selection.</summary>
        public static void SelectObjects(ObjectId[] ids)
        {
            ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.SetImpliedSelection(ids);
        }
    }
}
