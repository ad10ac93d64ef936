// Stands in for the platform's error for an assembly definition the editor cannot edit.
using System;

namespace Ath_CSharp.Models.AsmDefEditor
{
    public partial class AssemblyNotSupportedException : Exception
    {
        public AssemblyNotSupportedException(AssemblyStatus reason)
            : base("assembly not supported: " + reason)
        {
            Reason = reason;
        }

        public AssemblyStatus Reason { get; }
    }
}
