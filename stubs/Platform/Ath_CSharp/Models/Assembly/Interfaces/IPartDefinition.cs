// Stands in for the platform's part of an assembly definition.
namespace Ath_CSharp.Models.Assembly.Interfaces
{
    public interface IPartDefinition : IComponentDefinition
    {
        void SetTransformation(Cpl_Net.Matrix3d transformation);
    }
}
