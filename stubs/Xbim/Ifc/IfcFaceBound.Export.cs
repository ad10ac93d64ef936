// Stands in for the IFC toolkit's IfcFaceBound: a bound of a face.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcFaceBound : PersistIfcEntity
    {
        public IfcPolyLoop Bound { get; set; }
        public bool Orientation { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return Bound;
            yield return Orientation;
        }
    }
}
