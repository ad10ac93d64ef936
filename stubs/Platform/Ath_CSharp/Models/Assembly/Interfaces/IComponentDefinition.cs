// Stands in for the platform's component of an assembly definition (a part or an occurrence).
namespace Ath_CSharp.Models.Assembly.Interfaces
{
    public interface IComponentDefinition
    {
        string Name { get; }
        string ItemNumber { get; }
        string ToFormattedLabel();
    }
}
