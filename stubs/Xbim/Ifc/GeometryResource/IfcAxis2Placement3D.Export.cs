// Stands in for the IFC toolkit's IfcAxis2Placement3D: a placement: location, axis and reference direction.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc.GeometryResource
{
    public partial class IfcAxis2Placement3D : PersistIfcEntity
    {
        public IfcCartesianPoint Location { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return Location;
            yield return null;
            yield return null;
        }
    }
}
