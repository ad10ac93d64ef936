// Stands in for the platform's audited part kind: its class and key.
namespace Ath_CSharp.Models.BuildAudit
{
    public partial class BuildAuditItem
    {
        public BuildAuditItem(string objectClass, string objKey)
        {
            ObjectClass = objectClass;
            ObjKey = objKey;
        }

        public string ObjectClass { get; }

        public string ObjKey { get; }
    }
}
