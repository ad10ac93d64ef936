// Stands in for the host's handler of a document lock change.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);
}
