// Stands in for the IFC toolkit's IfcFaceOuterBound: the outer bound of a face.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcFaceOuterBound : IfcFaceBound
    {
        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
        }
    }
}
