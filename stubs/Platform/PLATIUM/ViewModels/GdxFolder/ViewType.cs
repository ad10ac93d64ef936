// Stands in for the platform's preview view modes (Model names the full model).
namespace PLATIUM.ViewModels.GdxFolder
{
    public enum ViewType
    {
        Generic = 0,
        FullModel = 1,
        Model = 1,
        Unwind = 2,
        JoinDefinition0 = 3,
        Raster = 4,
        Perspective = 5,
        Profile = 6,
    }
}
