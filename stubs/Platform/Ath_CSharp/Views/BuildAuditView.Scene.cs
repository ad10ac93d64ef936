// Stands in for the platform's view of the project-audit dialog (WPF, code only): the item numbers to assign.
using System.Windows.Controls;
using System.Windows.Data;

namespace Ath_CSharp.Views
{
    public partial class BuildAuditView : DialogView
    {
        public BuildAuditView() : base("Projekt prüfen")
        {
            var list = new ListBox();
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CurrentBuildAudit.AssignedItems"));
            SetBody(list);
        }
    }
}
