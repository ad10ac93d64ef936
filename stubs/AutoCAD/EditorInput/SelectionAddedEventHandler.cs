// Stands in for the host's handler of objects being added to a selection.
namespace Autodesk.AutoCAD.EditorInput
{
    public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);
}
