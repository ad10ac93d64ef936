// Stands in for the platform application's part as IApplication.
namespace PLATIUM.Model.Application
{
    public abstract partial class PlatiumApplication : IApplication
    {
    }
}
