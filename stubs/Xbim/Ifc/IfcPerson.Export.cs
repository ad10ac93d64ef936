// Stands in for the IFC toolkit's IfcPerson: a person.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcPerson : PersistIfcEntity
    {
        public string FamilyName { get; set; }

        /// <summary>
        /// Writes only FamilyName; the toolkit's other person attributes stay unset.
        /// </summary>
        public override IEnumerable<object> StepAttributes()
        {
            yield return null;
            yield return FamilyName;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
        }
    }
}
