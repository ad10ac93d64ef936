// Stands in for the IFC toolkit's IfcElementAssembly: an element made of parts.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcElementAssembly : IfcElement
    {
        public string AssemblyPlace { get; set; }
        public string PredefinedType { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            // Any text is written as an enum value here; the toolkit's properties take enum types.
            yield return AssemblyPlace == null ? null : new StepEnum(AssemblyPlace);
            yield return PredefinedType == null ? null : new StepEnum(PredefinedType);
        }
    }
}
