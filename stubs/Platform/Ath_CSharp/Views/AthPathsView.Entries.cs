// Stands in for the platform's paths view (WPF, code only): the named paths, written back on OK.
using System.Windows.Controls;
using System.Windows.Data;

namespace Ath_CSharp.Views
{
    public partial class AthPathsView : DialogView
    {
        public AthPathsView() : base("Pfade")
        {
            var list = new ListView();
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Paths"));
            SetBody(list);
        }

        protected override void Ok()
        {
            if (DataContext is Ath_CSharp.VMs.AthPathsVM vm)
            {
                vm.Accept();
            }
            else
            {
                base.Ok();
            }
        }
    }
}
