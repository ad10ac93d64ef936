// Stands in for the IFC toolkit's IfcStyledItem: a style given to a shape.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcStyledItem : PersistIfcEntity
    {
        public PersistIfcEntity Item { get; set; }
        public List<IfcPresentationStyleAssignment> Styles { get; set; } = new List<IfcPresentationStyleAssignment>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Item;
            yield return Styles;
            yield return null;
        }
    }
}
