/*
 * AutoCAD variant of the paths view model whose menu reload queues the ath_cui_reload command in
 * the active drawing.
 */
using Ath_CSharp.VMs;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace RalvoNor.Commands
{
    public class AthPathsACADVM : AthPathsVM
    {
        protected override void ReloadMenus()
        {
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("ath_cui_reload\n", true, false, false);
        }
    }
}
