// Stands in for the IFC toolkit's IfcSIUnit: an SI unit.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcSIUnit : PersistIfcEntity
    {
        public string UnitType { get; set; }
        public string Prefix { get; set; }
        public string Name { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return StepEnum.Derived;
            yield return UnitType == null ? null : new StepEnum(UnitType);
            yield return Prefix == null ? null : new StepEnum(Prefix);
            yield return Name == null ? null : new StepEnum(Name);
        }
    }
}
