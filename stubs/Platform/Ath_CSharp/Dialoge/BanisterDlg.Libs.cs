// Stands in for the platform's dialog's preview drawing: the definition and parameters as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class BanisterDlg
    {
        public static void image(Gdx gdx, DtaFilePointer data, DataItem parm)
        {
            gdx.AddDisplayList(new GdxInterface("BanisterDlg", data?.get(null), parm), true);
        }
    }
}
