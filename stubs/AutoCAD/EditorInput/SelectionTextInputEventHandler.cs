// Stands in for the host's handler of a keyword typed during a selection.
namespace Autodesk.AutoCAD.EditorInput
{
    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);
}
