// Stands in for the IFC toolkit's IfcRelDefinesByProperties: properties of objects.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcRelDefinesByProperties : IfcRoot
    {
        public List<IfcObject> RelatedObjects { get; set; } = new List<IfcObject>();
        public IfcPropertySet RelatingPropertyDefinition { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return RelatedObjects;
            yield return RelatingPropertyDefinition;
        }
    }
}
