// Stands in for the platform's interface of a running application: its settings and current object.
namespace PLATIUM.Model
{
    public interface IApplication
    {
        PLATIUM.Model.Application.ApplicationSettings Settings { get; }

        IElementRef CurrentObject { get; }
    }
}
