// Stands in for the IFC toolkit's IfcSurfaceStyle: the style of a surface.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcSurfaceStyle : PersistIfcEntity
    {
        public string Side { get; set; }
        public List<PersistIfcEntity> Styles { get; set; } = new List<PersistIfcEntity>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return null;
            yield return Side == null ? null : new StepEnum(Side);
            yield return Styles;
        }
    }
}
