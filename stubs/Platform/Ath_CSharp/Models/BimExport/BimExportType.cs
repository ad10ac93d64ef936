// Stands in for the platform's kinds of BIM export.
namespace Ath_CSharp.Models.BimExport
{
    public enum BimExportType
    {
        IFC = 0,
        REVIT_FAMILY = 1,
    }
}
