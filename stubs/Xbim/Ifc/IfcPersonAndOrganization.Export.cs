// Stands in for the IFC toolkit's IfcPersonAndOrganization: a person in an organization.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPersonAndOrganization : PersistIfcEntity
    {
        public IfcPerson ThePerson { get; set; }
        public IfcOrganization TheOrganization { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return ThePerson;
            yield return TheOrganization;
            yield return null;
        }
    }
}
