// Stands in for the IFC toolkit's entity base: an entity of a model with its instance number and attributes in schema order.
using System.Collections.Generic;

namespace Xbim.XbimExtensions
{
    public abstract partial class PersistIfcEntity
    {
        /// <summary>The instance number in its model (#n in the file); 0 before it is added.</summary>
        public long EntityLabel { get; internal set; }

        /// <summary>The entity's name in the file.</summary>
        public virtual string IfcTypeName => GetType().Name.ToUpperInvariant();

        /// <summary>The explicit attributes in schema order.</summary>
        public abstract IEnumerable<object> StepAttributes();
    }
}
