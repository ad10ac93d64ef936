// Stands in for the host's exception with its error status.
namespace Autodesk.AutoCAD.Runtime
{
    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus, string message) : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; }
    }
}
