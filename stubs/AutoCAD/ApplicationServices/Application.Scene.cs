// Stands in for the host's automation object on the application.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static object AcadApplication { get; } = new Interop.HostAcadApplication();
    }
}
