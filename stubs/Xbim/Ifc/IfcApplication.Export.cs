// Stands in for the IFC toolkit's IfcApplication: the application that wrote the data.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcApplication : PersistIfcEntity
    {
        public IfcOrganization ApplicationDeveloper { get; set; }
        public string Version { get; set; }
        public string ApplicationFullName { get; set; }
        public string ApplicationIdentifier { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            yield return ApplicationDeveloper;
            yield return Version;
            yield return ApplicationFullName;
            yield return ApplicationIdentifier;
        }
    }
}
