// Stands in for the host's measurement systems of a drawing.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum MeasurementValue
    {
        English = 0,
        Metric = 1,
    }
}
