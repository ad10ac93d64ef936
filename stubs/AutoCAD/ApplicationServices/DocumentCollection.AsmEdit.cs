// Stands in for the host's document collection: the document the current command works in, and lock changes.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentCollection
    {
        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;

        /// <summary>Raised by the host when a command locks the document; true when a handler vetoed it.</summary>
        public bool RaiseDocumentLockModeChanged(Document document, string globalCommandName)
        {
            var args = new DocumentLockModeChangedEventArgs(document, globalCommandName);
            DocumentLockModeChanged?.Invoke(this, args);
            return args.IsVetoed;
        }
    }
}
