// Stands in for the platform's sheet composite tool dialog, opened by its own menu function.
namespace Ath_CSharp.Dialoge
{
    public partial class SheetCompositeToolDlg : DlgBase
    {
        public SheetCompositeToolDlg() : base("Verbundblech")
        {
        }

        /// <summary>Shows the tool's dialog.</summary>
        public static void menu()
        {
            using (var dlg = new SheetCompositeToolDlg())
            {
                dlg.ShowDialog();
            }
        }
    }
}
