// Stands in for the platform's view of the leader dialog (WPF, code only): a button that places the leader.
using System.Windows;
using System.Windows.Controls;

namespace Ath_CSharp.CPL.Views
{
    public partial class LeaderView2 : Ath_CSharp.Views.DialogView
    {
        public LeaderView2() : base("Hinweislinie")
        {
            var place = new Button { Content = "Platzieren", Margin = new Thickness(4) };
            place.Click += (s, e) => (DataContext as Ath_CSharp.VMs.Leader2VM)?.Place();
            SetBody(place);
        }
    }
}
