// Stands in for the IFC toolkit's IfcProduct: an object with a placement and a shape.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public abstract partial class IfcProduct : IfcObject
    {
        public IfcLocalPlacement ObjectPlacement { get; set; }
        public IfcProductDefinitionShape Representation { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return ObjectPlacement;
            yield return Representation;
        }
    }
}
