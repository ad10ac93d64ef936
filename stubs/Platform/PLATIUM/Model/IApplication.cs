// Stands in for the platform's application as its view models see it.
namespace PLATIUM.Model
{
    public partial interface IApplication
    {
        IElementRef CurrentObject { get; }
        PLATIUM.Model.Application.ApplicationSettings Settings { get; }
    }
}
