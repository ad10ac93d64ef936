// Stands in for the host's database: switching undo recording.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        public bool UndoRecording { get; private set; } = true;

        public void DisableUndoRecording(bool disable)
        {
            UndoRecording = !disable;
        }
    }
}
