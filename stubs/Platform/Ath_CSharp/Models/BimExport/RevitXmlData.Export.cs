// Stands in for the platform's XML file of the family export: the family's parameters.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ath_CSharp.Models.BimExport
{
    public partial class RevitXmlData
    {
        public List<RevitParameter> parameterRevit { get; } = new List<RevitParameter>();

        /// <summary>The folder and the file name without extension of the path.</summary>
        public void splitRevitdwgName(string path, ref string directory, ref string name)
        {
            directory = Path.GetDirectoryName(path) ?? "";
            name = Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>Writes the parameters to name.xml in the folder.</summary>
        public void WriteXML(string directory, string name)
        {
            var xml = new XElement("Family", new XAttribute("Name", name),
                parameterRevit.Select(p => new XElement("Parameter",
                    new XAttribute("Name", p.Name ?? ""),
                    new XAttribute("Type", p.Parametertype ?? ""),
                    new XAttribute("Unit", p.revUnit ?? ""),
                    new XAttribute("Value", p.revValue ?? ""))));
            new XDocument(xml).Save(Path.Combine(directory, name + ".xml"));
        }
    }
}
