// Stands in for the platform's ways a raster assembly is placed along a bar.
namespace Ath_CSharp.Models.BarBgr
{
    public enum PositioningType
    {
        Start = 0,
        Edges = 1,
        Line_3D = 2,
        Surface_3D = 3,
        Volume_1Edge = 4,
        Volume_2Edges = 5,
    }
}
