// Stands in for the host's current document and its running of work in command context (here at once, on the caller's thread).
using System;
using System.Threading.Tasks;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentCollection
    {
        /// <summary>The document whose command runs now: the active one.</summary>
        public Document CurrentDocument => MdiActiveDocument;

        public Task ExecuteInCommandContextAsync(Func<object, Task> callback, object data)
        {
            return callback(data);
        }
    }
}
