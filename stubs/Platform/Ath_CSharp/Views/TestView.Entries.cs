// Stands in for the platform's view "Test" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class TestView : DialogView
    {
        public TestView() : base("Test")
        {
        }
    }
}
