// Stands in for the host's event data of a document lock change: the command that locks, and its veto.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentLockModeChangedEventArgs : EventArgs
    {
        public DocumentLockModeChangedEventArgs(Document document, string globalCommandName)
        {
            Document = document;
            GlobalCommandName = globalCommandName;
        }

        public Document Document { get; }

        public string GlobalCommandName { get; }

        public bool IsVetoed { get; private set; }

        public void Veto()
        {
            IsVetoed = true;
        }
    }
}
