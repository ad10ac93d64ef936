// Stands in for the platform's build selection dialog: it lists the drawing's building projects; the user's choice is the next queued answer (a project's name).
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class BuildSelectDlg
    {
        /// <summary>The record of the chosen project; an empty name when the user cancels or names no project of the drawing.</summary>
        public static Ename SelectNode(bool production)
        {
            object answer = Editor.Answers.Count > 0 ? Editor.Answers.Dequeue() : PromptStatus.Cancel;
            string name = answer as string;
            Ename id = new Ename();
            if (name == null || !Cpl_Net.Main.dictDir("BUILD_PROJECT").Contains(name) || !Cpl_Net.Main.dictXRec(ref id, new[] { "BUILD_PROJECT", name }, false))
            {
                return new Ename();
            }
            return id;
        }
    }
}
