// Stands in for the platform's front dialog's preview drawing: the definition and parameters as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class FrontDlg
    {
        public static void cpl_dcl_image_front(Gdx gdx, DtaFilePointer data, DataItem parm, object extra)
        {
            gdx.AddDisplayList(new GdxInterface("FRONT", data?.get(null), parm), true);
        }
    }
}
