// Stands in for the IFC toolkit's IfcBuildingStorey: a storey.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcBuildingStorey : IfcSpatialStructureElement
    {
        public double? Elevation { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return Elevation;
        }
    }
}
