// Stands in for the platform's view directions of previews and editors (Back and Rear both name the view from behind).
namespace PLATIUM.ViewModels.GdxFolder
{
    public enum ViewDirection
    {
        Front = 0,
        Rear = 1,
        Back = 1,
        Left = 2,
        Right = 3,
        Top = 4,
        Bottom = 5,
        NWT = 6,
        NET = 7,
        SWT = 8,
        SET = 9,
    }
}
