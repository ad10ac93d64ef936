// Stands in for the platform's style dictionary (WPF); no styles are needed here.
using System.Windows;

namespace Ath_CSharp.Resources.Styles
{
    public partial class AthenaStyles : ResourceDictionary
    {
    }
}
