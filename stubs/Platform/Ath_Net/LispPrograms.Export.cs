// Stands in for the platform's LISP programs that the host loads with it: the STEP export's choice of solid and file.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Ath_Net
{
    public static partial class LispPrograms
    {
        /// <summary>
        /// Asks for a solid and a STEP file and hands both to the plug-in's export (ath_exportstep_solid);
        /// its result, or nil when the user cancels.
        /// </summary>
        [LispFunction("ath_step_export_data")]
        public static object StepExportData(ResultBuffer args)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            PromptEntityResult solid = doc.Editor.GetEntity("\nSolid to export: ");
            if (solid.Status != PromptStatus.OK)
            {
                return null;
            }
            PromptResult file = doc.Editor.GetString("\nSTEP file: ");
            if (file.Status != PromptStatus.OK || string.IsNullOrEmpty(file.StringResult))
            {
                return null;
            }
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(new ResultBuffer(
                new TypedValue((int)LispDataType.Text, "ath_exportstep_solid"),
                new TypedValue((int)LispDataType.ObjectId, solid.ObjectId),
                new TypedValue((int)LispDataType.Text, file.StringResult)));
        }
    }
}
