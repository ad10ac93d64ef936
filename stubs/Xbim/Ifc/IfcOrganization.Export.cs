// Stands in for the IFC toolkit's IfcOrganization: an organization.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcOrganization : PersistIfcEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<object> Roles { get; set; } = new List<object>();
        public List<object> Addresses { get; set; } = new List<object>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Id;
            yield return Name;
            yield return Description;
            yield return Roles.Count == 0 ? null : Roles;
            yield return Addresses.Count == 0 ? null : Addresses;
        }
    }
}
