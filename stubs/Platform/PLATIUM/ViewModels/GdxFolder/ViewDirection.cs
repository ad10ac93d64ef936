// Stands in for the platform's preview view directions (the editors' names for the same views share their values).
namespace PLATIUM.ViewModels.GdxFolder
{
    public enum ViewDirection
    {
        SimpleTop = 0,
        Top = 0,
        SimpleBottom = 1,
        Bottom = 1,
        SimpleFront = 2,
        Front = 2,
        SimpleBack = 3,
        Back = 3,
        Rear = 3,
        SimpleLeft = 4,
        Left = 4,
        SimpleRight = 5,
        Right = 5,
        PerspectiveSE = 6,
        SET = 6,
        PerspectiveSW = 7,
        SWT = 7,
        PerspectiveNE = 8,
        NET = 8,
        PerspectiveNW = 9,
        NWT = 9,
    }
}
