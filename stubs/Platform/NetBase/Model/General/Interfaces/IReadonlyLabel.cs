// Stands in for the platform's read-only label.
namespace NetBase.Model.General.Interfaces
{
    public interface IReadonlyLabel
    {
        string ToFormattedLabel();
    }
}
