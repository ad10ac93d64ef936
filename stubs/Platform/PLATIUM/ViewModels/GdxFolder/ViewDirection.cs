// Stands in for the platform's preview view directions.
namespace PLATIUM.ViewModels.GdxFolder
{
    public enum ViewDirection
    {
        SimpleTop = 0,
        SimpleBottom = 1,
        SimpleFront = 2,
        SimpleBack = 3,
        SimpleLeft = 4,
        SimpleRight = 5,
        PerspectiveSE = 6,
        PerspectiveSW = 7,
        PerspectiveNE = 8,
        PerspectiveNW = 9,
    }
}
