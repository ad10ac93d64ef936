// Stands in for the host's application object as the older namespace hands it out (its COM automation object).
namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        /// <summary>The host's automation object; here the application class itself stands for it.</summary>
        public static object AcadApplication => typeof(Application);
    }
}
