// Stands in for the platform's item (position) number.
namespace Ath_CSharp.Models.BuildAudit
{
    public partial class ItemNumber
    {
        public ItemNumber(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
