// Stands in for the platform's view of the auxiliary-constructions dialog (WPF, code only): buttons that pick baseline, width and slope.
using System.Windows;
using System.Windows.Controls;
using Ath_CSharp.VMs.Ath_K3DForm;

namespace Ath_CSharp.Views.Ath_K3DForm
{
    public partial class AuxiliaryConstructionView : DialogView
    {
        public AuxiliaryConstructionView() : base("Konstruktionshilfen")
        {
            var body = new StackPanel();
            body.Children.Add(PickButton("Basislinie", vm => vm.PickBaseline()));
            body.Children.Add(PickButton("Breite", vm => vm.PickWidth()));
            body.Children.Add(PickButton("Neigung", vm => vm.PickSlope()));
            SetBody(body);
        }

        private Button PickButton(string text, System.Action<AuxiliaryConstrVM> pick)
        {
            var button = new Button { Content = text, Margin = new Thickness(4) };
            button.Click += (s, e) =>
            {
                if (DataContext is AuxiliaryConstrVM vm)
                {
                    pick(vm);
                }
            };
            return button;
        }
    }
}
