// Stands in for the platform's dialog footer (WPF) with the OK and Cancel buttons.
using System.Windows.Controls;

namespace Ath_CSharp.CPL.Views
{
    public partial class SubmitView : UserControl
    {
        private readonly Button _OkButton = new Button { Content = "OK", IsDefault = true };

        public SubmitView()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_OkButton);
            panel.Children.Add(new Button { Content = "Cancel", IsCancel = true });
            Content = panel;
        }

        public void FocusOkButton()
        {
            _OkButton.Focus();
        }
    }
}
