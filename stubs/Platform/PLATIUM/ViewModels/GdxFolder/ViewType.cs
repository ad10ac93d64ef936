// Stands in for the platform's preview view modes.
namespace PLATIUM.ViewModels.GdxFolder
{
    public enum ViewType
    {
        Generic = 0,
        FullModel = 1,
        Unwind = 2,
        JoinDefinition0 = 3,
        Raster = 4,
        Perspective = 5,
    }
}
