// Stands in for the host's drawing database: its measurement system.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        public MeasurementValue Measurement { get; set; } = MeasurementValue.Metric;
    }
}
