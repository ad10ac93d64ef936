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

        /// <summary>Adds a parameter row, with its entry in the XML data.</summary>
        public void AddParameter(string name, string parameterType, string unit, string value)
        {
            RevitDataItems.Add(new RevitDataItem { Name = name, ParameterType = parameterType, AttributeValueUnit = unit, AttributeValue = value });
            CurrentXMLParams.parameterRevit.Add(new RevitParameter());
        }
    }
}
