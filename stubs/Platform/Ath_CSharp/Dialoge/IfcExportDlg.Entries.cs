// Stands in for the platform's dialog "IFC-Export".
namespace Ath_CSharp.Dialoge
{
    public partial class IfcExportDlg : DlgBase
    {
        public IfcExportDlg() : base("IFC-Export")
        {
        }
    }
}
