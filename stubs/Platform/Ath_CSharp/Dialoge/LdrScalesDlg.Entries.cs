// Stands in for the platform's dialog "Beschriftung Maßstäbe".
namespace Ath_CSharp.Dialoge
{
    public partial class LdrScalesDlg : DlgBase
    {
        public LdrScalesDlg() : base("Beschriftung Maßstäbe")
        {
        }
    }
}
