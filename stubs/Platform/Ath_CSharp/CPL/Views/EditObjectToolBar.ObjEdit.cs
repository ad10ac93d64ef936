// Stands in for the platform's object editor toolbar (WPF).
using System.Windows.Controls;

namespace Ath_CSharp.CPL.Views
{
    public partial class EditObjectToolBar : UserControl
    {
        public EditObjectToolBar()
        {
            Content = new ToolBar();
        }
    }
}
