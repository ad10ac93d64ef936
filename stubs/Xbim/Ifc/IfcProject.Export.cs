// Stands in for the IFC toolkit's IfcProject: the project.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcProject : IfcObject
    {
        public List<IfcGeometricRepresentationContext> RepresentationContexts { get; set; } = new List<IfcGeometricRepresentationContext>();
        public IfcUnitAssignment UnitsInContext { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            // LongName and Phase are always $ here; the toolkit's IfcProject can set both.
            yield return null;
            yield return null;
            yield return RepresentationContexts;
            yield return UnitsInContext;
        }
    }
}
