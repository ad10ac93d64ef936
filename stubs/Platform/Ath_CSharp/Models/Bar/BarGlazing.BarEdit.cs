// Stands in for the platform's glazing of a bar definition: the glazing parts placed for one clamping thickness.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.Models.Bar
{
    public partial class BarGlazing
    {
        public BarGlazing(string key, double clamping, lUnit unit)
        {
            Key = key;
            Clamping = clamping;
            DefinitionUnit = unit;
        }

        public string Key { get; }
        public double Clamping { get; }
        public lUnit DefinitionUnit { get; }
        public IDictionary<string, BarGlazingPart> Parts { get; } = new Dictionary<string, BarGlazingPart>();
    }

    /// <summary>The placement of a part in a glazing (relative to its bar part outside the default glazing).</summary>
    public partial class BarGlazingPart
    {
        public BarGlazingPart(string key)
        {
            Key = key;
        }

        public string Key { get; }
        public Vector3d Translation { get; set; } = new Vector3d();
        public Radians Rotation { get; set; }
        public Point3d Scale { get; set; } = new Point3d(1, 1, 1);
        public AttachmentState Attach { get; set; }
        public Matrix3d Matrix => new Matrix3d().setToSRM(Scale, Rotation.Value, Translation);
    }

    /// <summary>A variant: the referenced definition replaced by another one, placed by a matrix.</summary>
    public partial class BarDefVariant
    {
        public BarDefVariant(BarDef original, BarDef replacement)
        {
            Original = original;
            Replacement = replacement;
        }

        public BarDef Original { get; }

        /// <summary>The replacing definition; null for the variant without the part.</summary>
        public BarDef Replacement { get; }
        public Vector3d Translation { get; set; } = new Vector3d();
        public Radians Rotation { get; set; }
        public Point3d Scale { get; set; } = new Point3d(1, 1, 1);
        public Matrix3d Matrix => new Matrix3d().setToSRM(Scale, Rotation.Value, Translation);
    }

    /// <summary>The planar angle of a bar: the angle defined, the side it opens to, and how its parts turn.</summary>
    public partial class PlanarAngleDef
    {
        public PlanarAngleSide Mode { get; set; }
        public Radians AngleDefinition { get; set; } = new Radians(System.Math.PI / 2);
        public IDictionary<string, PlanarAnglePartDef> Parts { get; } = new Dictionary<string, PlanarAnglePartDef>();
    }

    public partial class PlanarAnglePartDef
    {
        public PlanarAnglePartDef(string key)
        {
            Key = key;
        }

        public string Key { get; }
        public RotationDirection Direction { get; set; }
        public Point3d RotationPoint { get; set; } = new Point3d();
        public Vector3d ReferencePointOffset { get; set; } = new Vector3d();
    }
}
