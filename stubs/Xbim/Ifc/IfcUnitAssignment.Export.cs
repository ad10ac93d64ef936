// Stands in for the IFC toolkit's IfcUnitAssignment: the units of a project.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcUnitAssignment : PersistIfcEntity
    {
        public List<PersistIfcEntity> Units { get; set; } = new List<PersistIfcEntity>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Units;
        }
    }
}
