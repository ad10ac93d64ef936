// Stands in for the platform's kinds of machining of a part's end.
namespace Ath_CSharp.Models.Bar
{
    public enum MachiningState
    {
        Cutline = 0,
        Notch = 1,
    }
}
