// Stands in for the platform's leader dialog: it places a leader of its definition from two picked points.
using Ath_CSharp.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Ath_CSharp.VMs
{
    public partial class Leader2VM : PLATIUM.ViewModels.Core.CommandVM
    {
        public Leader2VM(AthLeaderDefinition definition)
        {
            Definition = definition ?? new AthLeaderDefinition();
        }

        public AthLeaderDefinition Definition { get; }

        /// <summary>
        /// The dialog's "place" button: arrow point and text point are picked and a leader line (CPL_LEADER)
        /// on the definition's layer joins them; the dialog closes with 1, or 0 when a pick is cancelled.
        /// </summary>
        public void Place()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            PromptPointResult arrow = doc.Editor.GetPoint(new PromptPointOptions("\nArrow point: "));
            if (arrow.Status != PromptStatus.OK)
            {
                CompleteAction?.Invoke(0);
                return;
            }
            var textOptions = new PromptPointOptions("\nText point: ") { BasePoint = arrow.Value, UseBasePoint = true };
            PromptPointResult text = doc.Editor.GetPoint(textOptions);
            if (text.Status != PromptStatus.OK)
            {
                CompleteAction?.Invoke(0);
                return;
            }
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                var leader = new Line(arrow.Value, text.Value) { DxfName = "CPL_LEADER", Layer = Definition.Layer };
                space.AppendEntity(leader);
                tr.AddNewlyCreatedDBObject(leader, true);
                tr.Commit();
            }
            CompleteAction?.Invoke(1);
        }
    }
}
