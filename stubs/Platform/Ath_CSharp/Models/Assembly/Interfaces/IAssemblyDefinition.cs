// Stands in for the platform's assembly definition as its users see it.
namespace Ath_CSharp.Models.Assembly.Interfaces
{
    public interface IAssemblyDefinition
    {
        string Name { get; }
        Cpl_Net.lUnit DefinitionUnit { get; }
    }
}
