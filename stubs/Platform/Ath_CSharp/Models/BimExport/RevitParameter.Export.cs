// Stands in for the platform's parameter of a family in the family export's XML file.
namespace Ath_CSharp.Models.BimExport
{
    public partial class RevitParameter
    {
        public string Name { get; set; }
        public string Parametertype { get; set; }
        public string revUnit { get; set; }
        public string revValue { get; set; }
    }
}
