// Stands in for the platform's main part of a bar definition as an assembly part is made from it.
using Ath_CSharp.Models.Bar.Interfaces;
using Cpl_Net;
using NetBase.Model.General;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarMainPartDef
    {
        private readonly IBarPartDef _Part;

        public BarMainPartDef(IBarPartDef part, lUnit definitionUnit)
        {
            _Part = part;
            DefinitionUnit = definitionUnit;
        }

        public string Key => _Part.Key;
        public string GenType => _Part.GenType;
        public lUnit DefinitionUnit { get; }
        public Vertex3Array Contour => _Part.Contour ?? new Vertex3Array();
        public string Material => _Part.Material;
        public Label Label => Label.Parse(_Part.ToFormattedLabel());
        public Matrix3d Matrix => _Part.Matrix;

        /// <summary>A part that is cut takes the basic cut class.</summary>
        public CutClass Cut => _Part.Cut ? CutClass.Basic : CutClass.None;
    }
}
