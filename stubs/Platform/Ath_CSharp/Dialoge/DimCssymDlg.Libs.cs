// Stands in for the platform's dialog's preview drawing: the definition and parameters as the preview's display list.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.Dialoge
{
    public partial class DimCssymDlg
    {
        public static void image(Gdx gdx, DataItem data, DataItem parm)
        {
            gdx.AddDisplayList(new GdxInterface("DimCssymDlg", data, parm), true);
        }
    }
}
