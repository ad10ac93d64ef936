// Stands in for the host's event data of a keyword typed during a selection.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class SelectionTextInputEventArgs : EventArgs
    {
        public SelectionTextInputEventArgs(string input)
        {
            Input = input;
        }

        public string Input { get; }
    }
}
