// Stands in for the host's list of integers (viewport numbers).
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class IntegerCollection : List<int>
    {
        public IntegerCollection()
        {
        }

        public IntegerCollection(int[] values) : base(values)
        {
        }
    }
}
