// Stands in for the platform's export of a building project to a file (the target file under *BUILD* TARGET).
using System.Linq;
using System.Xml.Linq;
using Ath_CSharp.Models.AthProject;
using Ath_CSharp.Models.AthProject.Model;
using Cpl_Net;

namespace Ath_Net
{
    public static partial class Ath
    {
        /// <summary>Writes the project as XML (its items with number, name, kind and validity); 0 when no target is set.</summary>
        public static int exportFile(Ename id, ExportType type)
        {
            string target = "";
            Main.cfgGet(new object[] { "*BUILD*", "TARGET" }, ref target);
            if (string.IsNullOrEmpty(target))
            {
                return 0;
            }
            var project = new Project(id, true);
            var xml = new XElement("Project", new XAttribute("Name", project.Name),
                project.GetTreeItems<Item>(true).Select(i => new XElement("Item",
                    new XAttribute("Number", i.Number),
                    new XAttribute("Name", i.Name),
                    new XAttribute("Type", i.Type),
                    new XAttribute("Parent", i.Parent?.Number ?? ""),
                    new XAttribute("Valid", i.IsValid))));
            new XDocument(xml).Save(target);
            return 1;
        }
    }
}
