// Stands in for the platform's command dialog frame (WPF): the command's view above the OK/Cancel footer.
using System.Windows.Controls;

namespace PLATIUM.Views.CommandViews
{
    public partial class CommandDialogView : UserControl
    {
        public CommandDialogView(UserControl content, Ath_CSharp.CPL.Views.SubmitView footer)
        {
            var panel = new DockPanel();
            DockPanel.SetDock(footer, Dock.Bottom);
            panel.Children.Add(footer);
            panel.Children.Add(content);
            Content = panel;
            CommandContent = content;
            Footer = footer;
        }

        public UserControl CommandContent { get; }

        public Ath_CSharp.CPL.Views.SubmitView Footer { get; }
    }
}
