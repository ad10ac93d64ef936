// Stands in for the host's drawing file versions.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        Current = 0,
        Newest = 0,
    }
}
