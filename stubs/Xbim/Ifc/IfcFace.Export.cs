// Stands in for the IFC toolkit's IfcFace: a planar face.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcFace : PersistIfcEntity
    {
        public List<IfcFaceBound> Bounds { get; set; } = new List<IfcFaceBound>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Bounds;
        }
    }
}
