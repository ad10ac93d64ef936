// Stands in for the IFC toolkit's IfcRelAggregates: parts of a whole.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcRelAggregates : IfcRoot
    {
        public IfcRoot RelatingObject { get; set; }
        public List<IfcRoot> RelatedObjects { get; set; } = new List<IfcRoot>();

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return RelatingObject;
            yield return RelatedObjects;
        }
    }
}
