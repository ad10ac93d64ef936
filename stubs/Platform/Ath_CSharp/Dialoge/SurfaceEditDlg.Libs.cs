// Stands in for the platform's dialog's preview drawing: the definition and parameters as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class SurfaceEditDlg
    {
        public static void image(Gdx gdx, DtaFilePointer data, DataItem parm)
        {
            gdx.AddDisplayList(new GdxInterface("SurfaceEditDlg", data?.get(null), parm), true);
        }
    }
}
