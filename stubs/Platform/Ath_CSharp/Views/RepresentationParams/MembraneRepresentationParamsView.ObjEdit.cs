// Stands in for the platform's membrane representation view (WPF).
using System.Windows.Controls;

namespace Ath_CSharp.Views.RepresentationParams
{
    public partial class MembraneRepresentationParamsView : UserControl
    {
    }
}
