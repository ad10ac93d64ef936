// Stands in for the IFC toolkit's IfcDirection: a direction.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc.GeometryResource
{
    public partial class IfcDirection : PersistIfcEntity
    {
        public List<double> DirectionRatios { get; set; } = new List<double>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return DirectionRatios;
        }
    }
}
