// Stands in for the platform's parameter view of the assembly editor (WPF, code only).
using System.Windows.Controls;

namespace Ath_CSharp.Views.AsmDefEditor
{
    public partial class AsmDefParamsView : UserControl
    {
    }
}
