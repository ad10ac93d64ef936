// Stands in for the platform's construction types of an insulation.
namespace Ath_CSharp.Data
{
    public enum ConstructionType
    {
        Standard = 0,
        Pressure = 1,
        Expansion = 2,
        ArbitraryPress = 3,
        ArbitraryExt = 4,
    }
}
