// Stands in for the platform's part of a bar definition (contour, object, axis or reference part).
using Ath_CSharp.Models.Bar.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarPartDef : IBarPartDef, IExtendablePart
    {
        public const string TypeContour = "CONTOUR";
        public const string TypeAxis = "AXIS";
        public const string TypeReference = "REF";

        public BarPartDef(string key, string genType)
        {
            Key = key;
            GenType = genType;
        }

        public string Key { get; }
        public string GenType { get; internal set; }
        public bool IsExtension => !string.IsNullOrEmpty(ExtendedPartId);
        public string ExtendedPartId { get; set; }
        public string ItemNumber { get; set; }
        public string Label { get; set; }
        public LabelSource LabelSource { get; set; } = LabelSource.Part;
        public string Material { get; set; } = string.Empty;
        public bool Cut { get; set; }
        public string Surface { get; set; } = string.Empty;
        public bool DisplayInCrossSection { get; set; } = true;
        public bool EvaluateInList { get; set; } = true;
        public Vertex3Array Contour { get; set; }
        public Vertex2Array CutContour { get; set; }
        public Vertex3Array SimplifiedContour { get; set; }

        /// <summary>The engine machining of the end (NOTCH or CUTLINE), or null.</summary>
        public string Machining { get; set; }

        public ContourType CutContourType { get; set; } = ContourType.Contour;
        public Vector3d Translation { get; set; } = new Vector3d();
        public Radians Rotation { get; set; }
        public Point3d Scale { get; set; } = new Point3d(1, 1, 1);

        /// <summary>Scale, rotation and translation as one matrix (part space to definition space).</summary>
        public Matrix3d Matrix => new Matrix3d().setToSRM(Scale, Rotation.Value, Translation);

        public void ParseFormattedLabel(string label)
        {
            Label = label;
        }

        public string ToFormattedLabel() => Label ?? string.Empty;
    }

    /// <summary>A part that is another bar definition.</summary>
    public partial class BarReferencePartDef : BarPartDef
    {
        public BarReferencePartDef(string key, BarDef referenced, lUnit unit)
            : base(key, TypeReference)
        {
            ReferencedDefinition = referenced;
            DefinitionUnit = unit;
        }

        public BarDef ReferencedDefinition { get; }

        public lUnit DefinitionUnit { get; }

        /// <summary>A definition can be referenced when it has parts and references nothing itself.</summary>
        public static bool IsSuitableReference(BarDef definition)
        {
            if (definition == null || definition.Parts.Count == 0)
            {
                return false;
            }
            foreach (IBarPartDef part in definition.Parts.Values)
            {
                if (part is BarReferencePartDef)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
