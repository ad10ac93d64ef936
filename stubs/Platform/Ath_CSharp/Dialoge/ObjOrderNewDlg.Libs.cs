// Stands in for the platform's dialog for a new item number: it proposes the item's ORDER, else one from its TYPE and LABEL.
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class ObjOrderNewDlg
    {
        public static bool ShowDialog(DataItem item, out string itemNumber)
        {
            string order = null;
            string type = null;
            string label = null;
            item.get("ORDER", ref order);
            item.get("TYPE", ref type);
            item.get("LABEL", ref label);
            itemNumber = !string.IsNullOrEmpty(order) ? order : (type + "-" + label).Trim('-');
            return itemNumber.Length > 0;
        }
    }
}
