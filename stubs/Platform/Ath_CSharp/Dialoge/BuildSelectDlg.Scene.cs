// Stands in for the platform's project selection: the drawing's projects (BUILD_PROJECT dictionary) are offered by name at the command line.
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BuildSelectDlg
    {
        /// <summary>
        /// The chosen project's dictionary entry; null on cancel or when the drawing has no project. With
        /// defaultFirst, an empty answer takes the first project.
        /// </summary>
        public static Ename SelectProject(bool defaultFirst)
        {
            List<string> names = Cpl_Net.Main.dictDir(new[] { "BUILD_PROJECT" });
            if (names.Count == 0)
            {
                return null;
            }
            var options = new PromptKeywordOptions("\n" + Cpl_Net.Main.msgGet("ATH_BUILD_SELECT", "Projekt wählen") + ": ");
            foreach (string name in names)
            {
                options.Keywords.Add(name);
            }
            if (defaultFirst)
            {
                options.Keywords.Default = names[0];
            }
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult res = editor.GetKeywords(options);
            if (res.Status != PromptStatus.OK)
            {
                return null;
            }
            Ename project = null;
            return Cpl_Net.Main.dictXRec(ref project, new[] { "BUILD_PROJECT", res.StringResult }, false) ? project : null;
        }
    }
}
