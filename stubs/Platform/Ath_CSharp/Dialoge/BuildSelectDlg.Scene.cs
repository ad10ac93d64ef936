// Stands in for the platform's project selection: the project object is picked in the drawing.
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BuildSelectDlg
    {
        /// <summary>
        /// The picked project; null on cancel. With projectsOnly, an object whose data record is not of
        /// TYPE PROJECT is refused (null).
        /// </summary>
        public static Ename SelectProject(bool projectsOnly)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityResult res = editor.GetEntity(new PromptEntityOptions("\n" + Cpl_Net.Main.msgGet("ATH_BUILD_SELECT", "Projekt wählen") + ": "));
            if (res.Status != PromptStatus.OK)
            {
                return null;
            }
            var project = new Ename(res.ObjectId);
            if (projectsOnly)
            {
                var record = DtaFilePointer.open(DtaType.Entity, DtaFilePointer.kRead, project);
                string type = null;
                record.get(new DataKey("TYPE"), ref type);
                DtaFilePointer.close(ref record);
                if (type != "PROJECT")
                {
                    return null;
                }
            }
            return project;
        }
    }
}
