// Stands in for the IFC toolkit's IfcProductDefinitionShape: the shapes of a product.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcProductDefinitionShape : PersistIfcEntity
    {
        public List<IfcShapeRepresentation> Representations { get; set; } = new List<IfcShapeRepresentation>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return null;
            yield return null;
            yield return Representations;
        }
    }
}
