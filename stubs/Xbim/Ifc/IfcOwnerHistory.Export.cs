// Stands in for the IFC toolkit's IfcOwnerHistory: who created the data, with what, when.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcOwnerHistory : PersistIfcEntity
    {
        public IfcPersonAndOrganization OwningUser { get; set; }
        public IfcApplication OwningApplication { get; set; }
        public string ChangeAction { get; set; }
        public long CreationDate { get; set; }

        /// <summary>
        /// State and the three last-modified attributes always stay unset; the toolkit holds them.
        /// </summary>
        public override IEnumerable<object> StepAttributes()
        {
            yield return OwningUser;
            yield return OwningApplication;
            yield return null;
            yield return ChangeAction == null ? null : new StepEnum(ChangeAction);
            yield return null;
            yield return null;
            yield return null;
            yield return CreationDate;
        }
    }
}
