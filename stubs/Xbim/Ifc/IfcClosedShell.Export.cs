// Stands in for the IFC toolkit's IfcClosedShell: a closed set of faces.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcClosedShell : PersistIfcEntity
    {
        public List<IfcFace> CfsFaces { get; set; } = new List<IfcFace>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return CfsFaces;
        }
    }
}
