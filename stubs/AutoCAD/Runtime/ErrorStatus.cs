// Stands in for the host's error codes.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        NotApplicable = 3,
        InvalidInput = 4,
        FileNotFound = 93,
    }
}
