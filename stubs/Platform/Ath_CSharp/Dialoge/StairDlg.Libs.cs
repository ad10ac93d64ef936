// Stands in for the platform's dialog's preview drawing: the definition and parameters as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class StairDlg
    {
        public static void image(Gdx gdx, DtaFilePointer data, string parm)
        {
            gdx.AddDisplayList(new GdxInterface("StairDlg", data?.get(null), new DataItem(parm)), true);
        }
    }
}
