// Stands in for the IFC toolkit's label measure, written as IFCLABEL('text') where a select takes it.
using Xbim.XbimExtensions;

namespace Xbim.Ifc.MeasureResource
{
    public partial class IfcLabel : StepTypedValue
    {
        public IfcLabel(string value)
            : base("IFCLABEL", value)
        {
        }
    }
}
