// Stands in for the IFC toolkit's IfcPerson: a person.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPerson : PersistIfcEntity
    {
        public string Id { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public List<string> MiddleNames { get; set; } = new List<string>();
        public List<string> PrefixTitles { get; set; } = new List<string>();
        public List<string> SuffixTitles { get; set; } = new List<string>();
        public List<object> Roles { get; set; } = new List<object>();
        public List<object> Addresses { get; set; } = new List<object>();

        public override IEnumerable<object> StepAttributes()
        {
            yield return Id;
            yield return FamilyName;
            yield return GivenName;
            yield return MiddleNames.Count == 0 ? null : MiddleNames;
            yield return PrefixTitles.Count == 0 ? null : PrefixTitles;
            yield return SuffixTitles.Count == 0 ? null : SuffixTitles;
            yield return Roles.Count == 0 ? null : Roles;
            yield return Addresses.Count == 0 ? null : Addresses;
        }
    }
}
