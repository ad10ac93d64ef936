// Stands in for the IFC toolkit's IfcBuilding: the building.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcBuilding : IfcSpatialStructureElement
    {
        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            // Both elevations and the address always stay unset here, unlike toolkit buildings,
            // which hold them.
            yield return null;
            yield return null;
            yield return null;
        }
    }
}
