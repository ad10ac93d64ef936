// Stands in for the platform's view of the BIM export dialog (code-only): its OK and Cancel.
using System.Windows.Controls;

namespace Ath_CSharp.Views.BIMExport
{
    public partial class BimExportView : UserControl
    {
        public BimExportView()
        {
            Content = new Ath_CSharp.CPL.Views.SubmitView();
        }
    }
}
