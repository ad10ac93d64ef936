// Stands in for the IFC toolkit's IfcBuildingElementProxy: an element of no particular kind.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcBuildingElementProxy : IfcElement
    {
        public string CompositionType { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return CompositionType == null ? null : new StepEnum(CompositionType);
        }
    }
}
