// Stands in for the IFC toolkit's IfcColourRgb: an RGB colour (0..1).
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc;
using Xbim.Ifc.GeometryResource;

namespace Xbim.Ifc.PresentationResource
{
    public partial class IfcColourRgb : PersistIfcEntity
    {
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            // Name always $; the toolkit's colour can carry one.
            yield return null;
            yield return Red;
            yield return Green;
            yield return Blue;
        }
    }
}
