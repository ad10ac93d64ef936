// Stands in for the IFC toolkit's IfcRelContainedInSpatialStructure: elements in a level of the spatial structure.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcRelContainedInSpatialStructure : IfcRoot
    {
        public List<IfcProduct> RelatedElements { get; set; } = new List<IfcProduct>();
        public IfcSpatialStructureElement RelatingStructure { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return RelatedElements;
            yield return RelatingStructure;
        }
    }
}
