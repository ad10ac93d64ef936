// Stands in for the host's running of work in command context: here at once, on the caller's thread.
using System;
using System.Threading.Tasks;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentCollection
    {
        public Task ExecuteInCommandContextAsync(Func<object, Task> callback, object data)
        {
            return callback(data);
        }
    }
}
