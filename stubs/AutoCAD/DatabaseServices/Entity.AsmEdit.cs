// Stands in for the host's entity: the value list of its C interface (acdbEntGet).
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Entity
    {
        private readonly TypedValue[] _DxfFields = new TypedValue[0];

        /// <summary>An entity of a platform kind with the values its list holds beyond name and layer (a bar: start 10, end 11).</summary>
        public Entity(string dxfName, params TypedValue[] dxfFields) : this(dxfName)
        {
            _DxfFields = dxfFields;
        }

        /// <summary>The entity's value list: its name (-1), kind (0), layer (8), then its own values.</summary>
        internal IEnumerable<TypedValue> DxfList()
        {
            yield return new TypedValue(-1, ObjectId);
            yield return new TypedValue(0, DxfName);
            yield return new TypedValue(8, Layer);
            foreach (TypedValue value in _DxfFields)
            {
                yield return value;
            }
        }
    }
}
