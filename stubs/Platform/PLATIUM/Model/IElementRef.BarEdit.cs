// Stands in for the platform's reference to a drawing element: the element it points at.
namespace PLATIUM.Model
{
    public partial interface IElementRef
    {
        object Source { get; }
    }
}
