// Stands in for the platform's buttons of the definition editors' toolbar.
namespace Ath_CSharp.VMs.AsmDefEditor
{
    public enum ToolBarButtonType
    {
        NavigateBackward,
        NavigateForward,
        New,
        Open,
        Save,
        SaveAs,
        Picking,
    }
}
