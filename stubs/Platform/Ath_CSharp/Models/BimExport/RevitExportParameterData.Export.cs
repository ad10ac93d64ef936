// Stands in for the platform's stored settings of the family export: the XML file's name and folder.
namespace Ath_CSharp.Models.BimExport
{
    public partial class RevitExportParameterData
    {
        public string XmlFilename { get; set; }
        public string Folder { get; set; }
    }
}
