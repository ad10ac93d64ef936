// Stands in for the platform's kinds of scene selection; names the callers use for one kind share its value.
namespace Ath_CSharp.Interfaces
{
    public enum SelectionFilterType
    {
        None = 0,
        Default = 1,
        Barcad = 2,
        PieceCad = 3,
        Panels = 3,
        BarEdit = 4,
        DEFAULT_CLOSED_DRAWABLES = 4,
        var = 4,
        BarEditContour = 5,
        CONTOUR = 5,
        BGREdit = 6,
        Parts = 6,
        ContourTypes = 7,
        Contour = 7,
        Rebar = 8,
        Curves = 8,
    }
}
