// Stands in for the platform's source of an object's hatch or layer; None and NONE both mean "none chosen".
namespace Ath_CSharp.Data
{
    public enum LayerHatchType
    {
        None = -1,
        NONE = -1,
        SYSTEM = 0,
        MATERIAL = 1,
        PROJECT = 2,
    }
}
