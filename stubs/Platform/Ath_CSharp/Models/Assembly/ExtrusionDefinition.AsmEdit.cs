// Stands in for the platform's extruded part: a region (profile, seal, block, norm profile, ...) along a length.
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;
using NetBase.Model.General;

namespace Ath_CSharp.Models.Assembly
{
    public partial class ExtrusionDefinition : ComponentDefinition, IPartDefinition
    {
        public enum RegionType
        {
            Profile,
            Flat,
            Block,
            Norm,
            HalfTimberFrame,
            Outline,
        }

        internal override string DefaultGenType => "EXTR";

        public double Length
        {
            get
            {
                double length = 0;
                GenData.get("LEN", ref length);
                return length;
            }
            set { GenData.set("LEN", value); }
        }

        public CutClass CutClass
        {
            get
            {
                string cut = null;
                return GenData.get("CUT", ref cut) ? new CutClass(cut) : CutClass.Basic;
            }
            set { GenData.set("CUT", value?.Name); }
        }

        /// <summary>The kind of region, from the data's type.</summary>
        public RegionType Region
        {
            get
            {
                switch (GenType)
                {
                    case "DICHT":
                        return RegionType.Flat;
                    case "KLOTZ":
                        return RegionType.Block;
                    case "DIN":
                        return RegionType.Norm;
                    case "HLBZ":
                        return RegionType.HalfTimberFrame;
                    case "OUTLINE":
                        return RegionType.Outline;
                    default:
                        return RegionType.Profile;
                }
            }
        }
    }
}
