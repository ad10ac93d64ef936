// Stands in for the platform's occurrence made from an assembly placed in the drawing.
namespace Ath_CSharp.Models.Assembly
{
    public partial class CompoundOccurence : AssemblyOccurence
    {
    }
}
