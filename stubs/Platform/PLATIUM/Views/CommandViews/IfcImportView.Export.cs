// Stands in for the platform's view of the IFC import (code-only).
using System.Windows.Controls;

namespace PLATIUM.Views.CommandViews
{
    public partial class IfcImportView : UserControl
    {
    }
}
