// Stands in for the platform's cut class editor view (WPF, code only): the classes, one chosen.
using System.Windows.Controls;
using System.Windows.Data;

namespace Ath_CSharp.CPL.Views
{
    public partial class CutClassEditorView : Ath_CSharp.Views.DialogView
    {
        public CutClassEditorView() : base("Schnittklassen")
        {
            var list = new ListBox { DisplayMemberPath = "Name" };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CutClassLib.Items"));
            list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedCutClass") { Mode = BindingMode.TwoWay });
            SetBody(list);
        }
    }
}
