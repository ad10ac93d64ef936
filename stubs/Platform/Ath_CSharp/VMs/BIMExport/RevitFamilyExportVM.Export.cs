// Stands in for the platform's view model of the family export: the family's parameters as grid rows.
using System.Collections.Generic;
using Ath_CSharp.Models.BimExport;

namespace Ath_CSharp.VMs.BIMExport
{
    public partial class RevitFamilyExportVM : NetBase.VMs.ViewModelBase
    {
        public RevitFamilyExportVM(RevitExportParameterData parameterData)
        {
            ParameterData = parameterData;
        }

        public RevitExportParameterData ParameterData { get; }

        public RevitXmlData CurrentXMLParams { get; } = new RevitXmlData();

        public List<RevitDataItem> RevitDataItems { get; } = new List<RevitDataItem>();

        /// <summary>One parameter row per attribute of the items (the first item's value), each with its entry in the XML data.</summary>
        public void TakeAttributes(IEnumerable<BimItem> items)
        {
            RevitDataItems.Clear();
            CurrentXMLParams.parameterRevit.Clear();
            foreach (BimItem item in items)
            {
                foreach (KeyValuePair<string, string> attribute in item.Attributes)
                {
                    if (RevitDataItems.Exists(r => r.Name == attribute.Key))
                    {
                        continue;
                    }
                    RevitDataItems.Add(new RevitDataItem { Name = attribute.Key, ParameterType = "Text", AttributeValueUnit = "", AttributeValue = attribute.Value });
                    CurrentXMLParams.parameterRevit.Add(new RevitParameter());
                }
            }
        }
    }
}
