// Stands in for the platform's spacer representation view (WPF).
using System.Windows.Controls;

namespace Ath_CSharp.Views.RepresentationParams
{
    public partial class SpacerRepresentationParamsView : UserControl
    {
    }
}
