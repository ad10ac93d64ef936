// Stands in for the IFC toolkit's IfcFacetedBrep: a solid bounded by planar faces.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcFacetedBrep : PersistIfcEntity
    {
        public IfcClosedShell Outer { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return Outer;
        }
    }
}
