// Stands in for the platform's membrane types: a foil or a layer.
namespace Ath_CSharp.Data
{
    public enum MembraneType
    {
        Foil = 0,
        Layer = 1,
    }
}
