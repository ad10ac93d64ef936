// Stands in for the host's application: its status bar.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static Autodesk.AutoCAD.Windows.StatusBar StatusBar { get; } = new Autodesk.AutoCAD.Windows.StatusBar();
    }
}
