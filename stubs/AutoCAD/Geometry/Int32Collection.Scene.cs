// Stands in for the host's list of integers (mesh face lists).
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Int32Collection : List<int>
    {
        public Int32Collection()
        {
        }

        public Int32Collection(int capacity) : base(capacity)
        {
        }
    }
}
