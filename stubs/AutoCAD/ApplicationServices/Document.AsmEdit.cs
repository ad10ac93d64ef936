// Stands in for the host's document: its database's transactions and the events around LISP expressions.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class Document
    {
        public Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        public event LispWillStartEventHandler LispWillStart;
        public event EventHandler LispCancelled;

        /// <summary>Raised by the host around each LISP expression it evaluates.</summary>
        public void RaiseLispWillStart(string firstLine) => LispWillStart?.Invoke(this, new LispWillStartEventArgs(firstLine));

        public void RaiseLispCancelled() => LispCancelled?.Invoke(this, EventArgs.Empty);
    }
}
