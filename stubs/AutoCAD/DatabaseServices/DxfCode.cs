// Stands in for the host's DXF group codes used in selection filters.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Text = 1,
        BlockName = 2,
        LayerName = 8,
        Color = 62,
    }
}
