// Stands in for the platform's dialog return codes.
namespace PLATIUM.ViewModels.Core
{
    public enum DialogReturnValues
    {
        Cancel = 0,
        OK = 1,
    }
}
