// Stands in for the IFC toolkit's IfcCartesianPoint: a point.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc.GeometryResource
{
    public partial class IfcCartesianPoint : PersistIfcEntity
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            // Always three coordinates; toolkit points may have fewer.
            yield return new List<double> { X, Y, Z };
        }
    }
}
