// Stands in for the platform's application as its commands see it.
namespace PLATIUM.Model.Application
{
    public interface IApplication
    {
        ApplicationSettings Settings { get; }
    }
}
