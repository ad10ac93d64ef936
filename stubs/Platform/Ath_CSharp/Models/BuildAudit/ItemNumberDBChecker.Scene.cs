// Stands in for the platform's audit result: the item numbers to assign, per part class and key.
using System;
using System.Collections.Generic;

namespace Ath_CSharp.Models.BuildAudit
{
    public partial class ItemNumberDBChecker
    {
        public List<Tuple<BuildAuditItem, ItemNumber>> AssignedItems { get; } = new List<Tuple<BuildAuditItem, ItemNumber>>();
    }
}
