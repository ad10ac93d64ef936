// Stands in for the IFC toolkit's IfcPropertySet: a set of properties.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPropertySet : IfcRoot
    {
        public List<IfcPropertySingleValue> HasProperties { get; set; } = new List<IfcPropertySingleValue>();

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return HasProperties;
        }
    }
}
