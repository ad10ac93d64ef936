// Stands in for the platform's leader definition: layer, arrow size and text of a leader.
namespace Ath_CSharp.Data
{
    public partial class AthLeaderDefinition
    {
        public string Layer { get; set; } = "0";

        public double ArrowSize { get; set; } = 2.5;

        public string Text { get; set; } = string.Empty;
    }
}
