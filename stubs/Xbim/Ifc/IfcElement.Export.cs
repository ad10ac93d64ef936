// Stands in for the IFC toolkit's IfcElement: a building element.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public abstract partial class IfcElement : IfcProduct
    {
        public string Tag { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return Tag;
        }
    }
}
