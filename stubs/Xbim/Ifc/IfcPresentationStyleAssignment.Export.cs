// Stands in for the IFC toolkit's IfcPresentationStyleAssignment: a set of styles.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPresentationStyleAssignment : PersistIfcEntity
    {
        public List<PersistIfcEntity> Styles { get; set; } = new List<PersistIfcEntity>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Styles;
        }
    }
}
