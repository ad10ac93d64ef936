// Stands in for the platform's application base as the running application the commands are given.
namespace PLATIUM.Model.Application
{
    public abstract partial class PlatiumApplication : IApplication
    {
    }
}
