// Stands in for the platform's entity name: its conversion back to the host's object id.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Cpl_Net
{
    public partial class Ename
    {
        public ObjectId ToObjectId() => new ObjectId(new IntPtr(e0));
    }
}
