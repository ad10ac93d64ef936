// Stands in for the host's error codes.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        FileNotFound = 93,
    }
}
