// Stands in for the platform's extrusion dialog's preview: the extrusion's data as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class ExtrDlg
    {
        public static void cpl_gdx_image_extr(Gdx gdx, DataItem gen, DataItem parm)
        {
            gdx.AddDisplayList(new GdxInterface("EXTR", gen, parm), true);
        }
    }
}
