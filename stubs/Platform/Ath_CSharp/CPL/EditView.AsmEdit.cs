// Stands in for the platform's editor dialog view (WPF, code only): the parameter view beside the task view.
using System.Windows.Controls;

namespace Ath_CSharp.CPL.Views
{
    public partial class EditView : UserControl
    {
        public EditView(UserControl parameters, UserControl additionalTasks)
        {
            var panel = new DockPanel();
            DockPanel.SetDock(additionalTasks, Dock.Bottom);
            panel.Children.Add(additionalTasks);
            panel.Children.Add(parameters);
            Content = panel;
        }
    }
}
