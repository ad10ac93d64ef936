// Stands in for the host's document: the event after a LISP evaluation has ended.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class Document
    {
        public event EventHandler LispEnded;

        /// <summary>Raised by the host when a LISP evaluation in this document has ended.</summary>
        public void RaiseLispEnded() => LispEnded?.Invoke(this, EventArgs.Empty);
    }
}
