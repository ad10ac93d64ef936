// Stands in for the platform's part that another part can extend.
namespace Ath_CSharp.Models.Bar.Interfaces
{
    public partial interface IExtendablePart
    {
        string Key { get; }
    }
}
