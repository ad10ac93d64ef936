// Stands in for the host's event data of a starting LISP expression: its first line.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class LispWillStartEventArgs : EventArgs
    {
        public LispWillStartEventArgs(string firstLine)
        {
            FirstLine = firstLine;
        }

        public string FirstLine { get; }
    }
}
