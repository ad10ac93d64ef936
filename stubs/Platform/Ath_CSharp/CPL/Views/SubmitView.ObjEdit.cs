// Stands in for the platform's dialog footer (WPF) with the OK and Cancel buttons, which run the view model's CmdOk and CmdCancel.
using System.Windows.Controls;
using System.Windows.Data;

namespace Ath_CSharp.CPL.Views
{
    public partial class SubmitView : UserControl
    {
        private readonly Button _OkButton = new Button { Content = "OK", IsDefault = true };

        public SubmitView()
        {
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            _OkButton.SetBinding(Button.CommandProperty, new Binding("CmdOk"));
            cancel.SetBinding(Button.CommandProperty, new Binding("CmdCancel"));
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_OkButton);
            panel.Children.Add(cancel);
            Content = panel;
        }

        public void FocusOkButton()
        {
            _OkButton.Focus();
        }
    }
}
