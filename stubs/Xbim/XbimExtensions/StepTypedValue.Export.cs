// Stands in for the IFC toolkit's measure values in a select, written with their type (IFCLABEL('x')).
namespace Xbim.XbimExtensions
{
    public partial class StepTypedValue
    {
        public StepTypedValue(string typeName, object value)
        {
            TypeName = typeName;
            Value = value;
        }

        public string TypeName { get; }
        public object Value { get; }
    }
}
