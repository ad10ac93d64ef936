// Stands in for the IFC toolkit's IfcRoot: the root of the objects with a global id.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public abstract partial class IfcRoot : PersistIfcEntity
    {
        public string GlobalId { get; set; }
        public IfcOwnerHistory OwnerHistory { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return GlobalId;
            yield return OwnerHistory;
            yield return Name;
            yield return Description;
        }
    }
}
