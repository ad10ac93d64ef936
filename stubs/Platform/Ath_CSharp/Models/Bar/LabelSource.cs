// Stands in for the platform's source of a part's label: the bar definition's own, or the part's.
namespace Ath_CSharp.Models.Bar
{
    public enum LabelSource
    {
        BarDef = 0,
        Part = 1,
    }
}
