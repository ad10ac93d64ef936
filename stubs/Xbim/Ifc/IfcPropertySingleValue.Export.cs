// Stands in for the IFC toolkit's IfcPropertySingleValue: a property with one value.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPropertySingleValue : PersistIfcEntity
    {
        public string Name { get; set; }
        public StepTypedValue NominalValue { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return Name;
            yield return null;
            yield return NominalValue;
            yield return null;
        }
    }
}
