// Stands in for the platform's project audit: it reads the project's parts and finds the item numbers to assign.
using System;
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.AthProject;
using Ath_CSharp.Models.AthProject.Model;
using Cpl_Net;

namespace Ath_CSharp.Models.BuildAudit
{
    public static partial class BuildAuditReader
    {
        /// <summary>
        /// The parts of the project (the drawing objects of its items) grouped by class (TYPE) and key (KEY): a group
        /// whose parts lack an item number (POS) or disagree gets one, its smallest number or else the next free.
        /// Null when every group is in order.
        /// </summary>
        public static ItemNumberDBChecker ReadModel(Ename project)
        {
            var members = new HashSet<long>(new Project(project, true).GetTreeItems<Item>(true).Where(i => i.Entity != null).Select(i => i.Entity.e0));
            var groups = new Dictionary<Tuple<string, string>, List<int>>();
            int highest = 0;
            foreach (Ename part in Cpl_Net.Main.ModelSpaceParts())
            {
                var record = DtaFilePointer.open(DtaType.Entity, DtaFilePointer.kRead, part);
                string type = null, key = null;
                int pos = 0;
                record.get(new DataKey("TYPE"), ref type);
                record.get(new DataKey("KEY"), ref key);
                record.get(new DataKey("POS"), ref pos);
                DtaFilePointer.close(ref record);
                highest = Math.Max(highest, pos);
                if (!members.Contains(part.e0) || type == null || key == null)
                {
                    continue;
                }
                var item = Tuple.Create(type, key);
                if (!groups.ContainsKey(item))
                {
                    groups[item] = new List<int>();
                }
                groups[item].Add(pos);
            }
            var checker = new ItemNumberDBChecker();
            foreach (KeyValuePair<Tuple<string, string>, List<int>> group in groups.OrderBy(g => g.Key.Item1).ThenBy(g => g.Key.Item2))
            {
                List<int> numbers = group.Value.Where(n => n > 0).Distinct().ToList();
                if (numbers.Count == 1 && group.Value.All(n => n > 0))
                {
                    continue;
                }
                int number = numbers.Count > 0 ? numbers.Min() : ++highest;
                checker.AssignedItems.Add(Tuple.Create(new BuildAuditItem(group.Key.Item1, group.Key.Item2), new ItemNumber(number)));
            }
            return checker.AssignedItems.Count == 0 ? null : checker;
        }
    }
}
