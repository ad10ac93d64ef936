// Stands in for the platform's part of a bar definition: placement, contours, label and material.
using Cpl_Net;

namespace Ath_CSharp.Models.Bar.Interfaces
{
    public partial interface IBarPartDef
    {
        string Key { get; }
        string GenType { get; }
        bool IsExtension { get; }
        string ExtendedPartId { get; }
        string ItemNumber { get; set; }
        Ath_CSharp.Models.Bar.LabelSource LabelSource { get; }
        string Material { get; set; }
        bool Cut { get; set; }
        string Surface { get; set; }
        bool DisplayInCrossSection { get; set; }
        bool EvaluateInList { get; set; }
        Vertex3Array Contour { get; }
        Vertex2Array CutContour { get; set; }
        Vertex3Array SimplifiedContour { get; set; }
        Vector3d Translation { get; set; }
        Radians Rotation { get; set; }
        Point3d Scale { get; }
        Matrix3d Matrix { get; }

        void ParseFormattedLabel(string label);
        string ToFormattedLabel();
    }
}
