// Stands in for the platform's view of the BIM export dialog (code-only).
using System.Windows.Controls;

namespace Ath_CSharp.Views.BIMExport
{
    public partial class BimExportView : UserControl
    {
    }
}
