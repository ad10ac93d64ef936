// Stands in for the host's documents: the open drawings, the active one, and their events.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentCollection : IEnumerable
    {
        private readonly List<Document> _Documents = new List<Document>();

        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentCreated;

        public Document MdiActiveDocument { get; private set; }

        public int Count => _Documents.Count;

        /// <summary>Opens a new empty drawing and makes it the active document.</summary>
        public Document Add(string name)
        {
            var doc = new Document(name);
            _Documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            Activate(doc);
            return doc;
        }

        public void Activate(Document doc)
        {
            if (MdiActiveDocument != null && MdiActiveDocument != doc)
            {
                DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            }
            MdiActiveDocument = doc;
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
        }

        public void Close(Document doc)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            _Documents.Remove(doc);
            if (MdiActiveDocument == doc)
            {
                MdiActiveDocument = null;
                Activate(_Documents.Count > 0 ? _Documents[_Documents.Count - 1] : null);
            }
        }

        public IEnumerator GetEnumerator() => _Documents.GetEnumerator();
    }

    public partial class Document
    {
        private readonly List<string> _SentStrings = new List<string>();

        internal Document(string name)
        {
            Name = name;
            Database = new Database(this);
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public Hashtable UserData { get; } = new Hashtable();

        /// <summary>What the plug-in sent to the command line, in order.</summary>
        public IList<string> SentStrings => _SentStrings;

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // This only records the command. AutoCAD queues the string to run on the command line
            // once control goes back to it, and the three flags are ignored here.
            _SentStrings.Add(command);
        }

        /// <summary>
        /// The returned lock locks nothing, and its empty Dispose releases nothing. AutoCAD's
        /// LockDocument locks the document until the lock is disposed.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>Raised by the host around each command it runs.</summary>
        public void RaiseCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));

        public void RaiseCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));

        public void RaiseCommandCancelled(string name) => CommandCancelled?.Invoke(this, new CommandEventArgs(name));
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
