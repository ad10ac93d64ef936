// Stands in for the platform's seal representation view (WPF).
using System.Windows.Controls;

namespace Ath_CSharp.Views.RepresentationParams
{
    public partial class SealRepresentationParamsView : UserControl
    {
    }
}
