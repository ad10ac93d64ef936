// Stands in for the IFC toolkit's IfcLocalPlacement: a placement relative to another.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcLocalPlacement : PersistIfcEntity
    {
        public IfcLocalPlacement PlacementRelTo { get; set; }
        public IfcAxis2Placement3D RelativePlacement { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return PlacementRelTo;
            yield return RelativePlacement;
        }
    }
}
