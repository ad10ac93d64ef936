// Stands in for the platform's part of a bar definition: a contour with its type, material, label, cut and placement.
using Cpl_Net;
using NetBase.Model.General;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarPartDef
    {
        public string Key { get; set; }
        public string GenType { get; set; }
        public string ExtendedPartId { get; set; }
        public lUnit DefinitionUnit { get; set; } = lUnit.kMillimeter;
        public Vertex2Array Contour { get; set; } = new Vertex2Array();
        public string Material { get; set; }
        public Label Label { get; set; } = Label.Parse(string.Empty);
        public Matrix3d Matrix { get; set; } = new Matrix3d();
        public CutClass Cut { get; set; } = CutClass.Basic;
    }
}
