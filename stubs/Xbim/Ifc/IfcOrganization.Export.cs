// Stands in for the IFC toolkit's IfcOrganization: an organization.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcOrganization : PersistIfcEntity
    {
        public string Name { get; set; }

        /// <summary>
        /// Writes Name only; the toolkit's other attributes stay unset.
        /// </summary>
        public override IEnumerable<object> StepAttributes()
        {
            yield return null;
            yield return Name;
            yield return null;
            yield return null;
            yield return null;
        }
    }
}
