// Stands in for the platform's views of a scene snapshot.
namespace Ath_CSharp.Interfaces
{
    public enum ViewType
    {
        TopView = 0,
        FrontView = 1,
    }
}
