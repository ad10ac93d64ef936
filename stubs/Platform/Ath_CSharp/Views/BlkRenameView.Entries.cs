// Stands in for the platform's view "Blöcke umbenennen" (WPF, code only).
namespace Ath_CSharp.Views
{
    public partial class BlkRenameView : DialogView
    {
        public BlkRenameView() : base("Blöcke umbenennen")
        {
        }
    }
}
