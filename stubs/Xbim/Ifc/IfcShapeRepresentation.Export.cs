// Stands in for the IFC toolkit's IfcShapeRepresentation: one shape of a product.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcShapeRepresentation : PersistIfcEntity
    {
        public IfcGeometricRepresentationContext ContextOfItems { get; set; }
        public string RepresentationIdentifier { get; set; }
        public string RepresentationType { get; set; }
        public List<PersistIfcEntity> Items { get; set; } = new List<PersistIfcEntity>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return ContextOfItems;
            yield return RepresentationIdentifier;
            yield return RepresentationType;
            yield return Items;
        }
    }
}
