// Stands in for the platform's row of the family export's parameter grid.
namespace Ath_CSharp.VMs.BIMExport
{
    public partial class RevitDataItem
    {
        public string Name { get; set; }
        public string ParameterType { get; set; }
        public string AttributeValueUnit { get; set; }
        public string AttributeValue { get; set; }
    }
}
