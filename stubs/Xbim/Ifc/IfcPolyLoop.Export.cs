// Stands in for the IFC toolkit's IfcPolyLoop: a loop of points.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPolyLoop : PersistIfcEntity
    {
        public List<IfcCartesianPoint> Polygon { get; set; } = new List<IfcCartesianPoint>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Polygon;
        }
    }
}
