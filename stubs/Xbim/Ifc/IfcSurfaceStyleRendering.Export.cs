// Stands in for the IFC toolkit's IfcSurfaceStyleRendering: colour and transparency of a surface.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcSurfaceStyleRendering : PersistIfcEntity
    {
        public IfcColourRgb SurfaceColour { get; set; }
        public double? Transparency { get; set; }
        public string ReflectanceMethod { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return SurfaceColour;
            yield return Transparency;
            // Always $ here; the toolkit's rendering can set these six attributes.
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return ReflectanceMethod == null ? null : new StepEnum(ReflectanceMethod);
        }
    }
}
