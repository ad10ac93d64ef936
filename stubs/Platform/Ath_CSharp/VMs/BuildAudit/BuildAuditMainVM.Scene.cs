// Stands in for the platform's project-audit dialog: the audit it shows.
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
    }
}
