// Stands in for the platform's dialog environment: the window a dialog opens over.
namespace Cpl_Net
{
    public partial class DlgEnv
    {
        /// <summary>The parent window: the innermost open dialog, else the host's main window.</summary>
        public long hWndParent;

        public DlgEnv()
        {
            System.IntPtr top = Dlg.stackPeek();
            hWndParent = (top != System.IntPtr.Zero ? top : Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle).ToInt64();
        }
    }
}
