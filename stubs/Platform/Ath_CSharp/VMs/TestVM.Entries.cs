// Stands in for the platform's view model of its test dialog.
namespace Ath_CSharp.VMs
{
    public partial class TestVM : NetBase.VMs.CommandVM
    {
    }
}
