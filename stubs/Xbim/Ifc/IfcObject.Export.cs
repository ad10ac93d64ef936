// Stands in for the IFC toolkit's IfcObject: an object with a type text.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public abstract partial class IfcObject : IfcRoot
    {
        public string ObjectType { get; set; }

        public override IEnumerable<object> StepAttributes()
        {
            foreach (object value in base.StepAttributes())
            {
                yield return value;
            }
            yield return ObjectType;
        }
    }
}
