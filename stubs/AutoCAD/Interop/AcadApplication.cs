// Stands in for the host's automation interface of the application.
namespace Autodesk.AutoCAD.Interop
{
    public interface AcadApplication
    {
        AcadDocument ActiveDocument { get; }
    }
}
