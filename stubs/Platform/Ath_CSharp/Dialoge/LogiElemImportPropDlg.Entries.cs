// Stands in for the platform's dialog "Element Import Eigenschaften".
namespace Ath_CSharp.Dialoge
{
    public partial class LogiElemImportPropDlg : DlgBase
    {
        public LogiElemImportPropDlg() : base("Element Import Eigenschaften")
        {
        }
    }
}
