// Stands in for the IFC toolkit's IfcSite: the site.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcSite : IfcSpatialStructureElement
    {
        public List<int> RefLatitude { get; set; } = new List<int>();
        public List<int> RefLongitude { get; set; } = new List<int>();
        public double? RefElevation { get; set; }
        public string LandTitleNumber { get; set; }
        public PersistIfcEntity SiteAddress { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return RefLatitude.Count == 0 ? null : RefLatitude;
            yield return RefLongitude.Count == 0 ? null : RefLongitude;
            yield return RefElevation;
            yield return LandTitleNumber;
            yield return SiteAddress;
        }
    }
}
