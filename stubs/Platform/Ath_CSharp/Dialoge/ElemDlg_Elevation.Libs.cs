// Stands in for the platform's element dialog's elevation preview: the element's data as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class ElemDlg_Elevation
    {
        public static void cpl_dcl_image_elem(Gdx gdx, DataItem gen, DataItem parm)
        {
            gdx.AddDisplayList(new GdxInterface("ELEM", gen, parm), true);
        }
    }
}
