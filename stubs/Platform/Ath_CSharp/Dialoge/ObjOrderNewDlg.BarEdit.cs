// Stands in for the platform's item number dialog: shows an object's number and gives the one entered.
using System.Windows.Forms;
using Cpl_Net;

namespace Ath_CSharp.Dialoge
{
    public partial class ObjOrderNewDlg : DialogForm
    {
        private readonly TextBox _Number;

        private ObjOrderNewDlg(DataItem genData)
            : base("Positionsnummer")
        {
            string label = string.Empty, order = string.Empty;
            genData.get("LABEL", ref label);
            genData.get("ORDER", ref order);
            Body.Controls.Add(new Label { Text = label, AutoSize = true });
            _Number = new TextBox { Text = order, Width = 300 };
            Body.Controls.Add(_Number);
        }

        /// <summary>Asks for the item number of the object; true with the number after OK.</summary>
        public static bool ShowDialog(DataItem genData, out string itemNumber)
        {
            using (var dlg = new ObjOrderNewDlg(genData))
            {
                dlg.ShowDialog();
                itemNumber = dlg.m_ret == 1 ? dlg._Number.Text : null;
                return dlg.m_ret == 1;
            }
        }
    }
}
