// Stands in for the platform's interface of the item-number dialog the save dialog calls.
using Ath_CSharp.Models.Libs;

namespace Ath_CSharp.Views.Interfaces
{
    public interface IItemNumberDlg
    {
        bool CallItemNumberDlg(LibObjectDefinition tmpDefinition, out string itemNumber);
    }
}
