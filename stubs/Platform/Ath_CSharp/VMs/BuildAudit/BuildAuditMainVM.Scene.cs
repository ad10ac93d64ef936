// Stands in for the platform's project-audit dialog: it shows the audit and closes with OK or Cancel.
using Ath_CSharp.Models.BuildAudit;

namespace Ath_CSharp.VMs.BuildAudit
{
    public partial class BuildAuditMainVM : NetBase.VMs.CommandVM
    {
        public BuildAuditMainVM(ItemNumberDBChecker audit)
        {
            CurrentBuildAudit = audit;
        }

        public ItemNumberDBChecker CurrentBuildAudit { get; }

        /// <summary>The dialog's OK (assign the numbers) and Cancel buttons.</summary>
        public void Close(bool ok)
        {
            CompleteAction?.Invoke(ok ? 1 : 0);
        }
    }
}
