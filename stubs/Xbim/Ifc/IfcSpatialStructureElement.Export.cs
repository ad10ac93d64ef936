// Stands in for the IFC toolkit's IfcSpatialStructureElement: a level of the spatial structure.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public abstract partial class IfcSpatialStructureElement : IfcProduct
    {
        public string CompositionType { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return null;
            yield return CompositionType == null ? null : new StepEnum(CompositionType);
        }
    }
}
