// Stands in for the host's automation interface of a drawing.
namespace Autodesk.AutoCAD.Interop
{
    public interface AcadDocument
    {
        void SendCommand(string command);
    }
}
