// Stands in for the platform's kinds of preview (the model, or a profile).
namespace PLATIUM.ViewModels.GdxFolder
{
    public enum ViewType
    {
        Model = 0,
        Profile = 1,
    }
}
