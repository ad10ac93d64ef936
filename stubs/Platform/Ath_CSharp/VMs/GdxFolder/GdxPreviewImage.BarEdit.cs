// Stands in for the platform's preview helpers: the engine's view value of a view, and the drawing flags of a colour.
namespace Ath_CSharp.VMs.GdxFolder
{
    public static partial class GdxPreviewImage
    {
        /// <summary>The engine's name of the view.</summary>
        public static object GdxViewToObject(GdxView view) => view.ToString();
    }

    public static partial class AthGdxBasics
    {
        /// <summary>The drawing flags of the colour (its colour index).</summary>
        public static int flag_make(PLATIUM.ViewModels.GdxFolder.Gdx.color color) => (int)color;
    }
}
