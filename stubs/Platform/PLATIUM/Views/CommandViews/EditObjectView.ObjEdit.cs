// Stands in for the platform's object editor view (WPF): toolbar, preview and property columns, footer.
using System.Windows;
using System.Windows.Controls;
using Ath_CSharp.CPL.Views;

namespace PLATIUM.Views.CommandViews
{
    public partial class EditObjectView : UserControl
    {
        private readonly ColumnDefinition _GdxColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
        private readonly ColumnDefinition _PropsColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };

        public EditObjectView(EditObjectToolBar toolBar, UserControl paramView, UserControl platformParamView, SubmitView footer)
        {
            var columns = new Grid();
            columns.ColumnDefinitions.Add(_GdxColumn);
            columns.ColumnDefinitions.Add(_PropsColumn);
            var properties = new StackPanel();
            properties.Children.Add(paramView);
            properties.Children.Add(platformParamView);
            Grid.SetColumn(properties, 1);
            columns.Children.Add(properties);

            var root = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            DockPanel.SetDock(footer, Dock.Bottom);
            root.Children.Add(toolBar);
            root.Children.Add(footer);
            root.Children.Add(columns);
            Content = root;
        }

        public GridLength GDXColumnWidth
        {
            get { return _GdxColumn.Width; }
            set { _GdxColumn.Width = value; }
        }

        public GridLength PropsColumnWidth
        {
            get { return _PropsColumn.Width; }
            set { _PropsColumn.Width = value; }
        }
    }
}
