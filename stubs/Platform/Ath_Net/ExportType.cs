// Stands in for the platform's kinds of file export.
namespace Ath_Net
{
    public enum ExportType
    {
        XMLProject = 0,
    }
}
