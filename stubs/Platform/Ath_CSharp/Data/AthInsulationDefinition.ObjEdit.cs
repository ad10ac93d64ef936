// Stands in for the platform's insulation definition ("DM"): its values are attributes in the definition's data.
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthInsulationDefinition : DefinitionObject
    {
        public AthInsulationDefinition()
        {
            Type = "DM";
        }

        public ConstructionType ConstructionType
        {
            get { return Value("CONS_TYPE", ConstructionType.Standard); }
            set { Data.set("CONS_TYPE", (int)value); }
        }

        public bool IsIsle
        {
            get { return Value("ISLE", false); }
            set { Data.set("ISLE", value ? 1 : 0); }
        }

        public FormType FormType
        {
            get { return Value("FORM", FormType.Fill); }
            set { Data.set("FORM", (int)value); }
        }

        public LayerHatchType HatchType
        {
            get { return Value("IS_HATCH", LayerHatchType.SYSTEM); }
            set { Data.set("IS_HATCH", (int)value); }
        }

        public double WidthFactor
        {
            get { return Value("WFAC", 1.0); }
            set { Data.set("WFAC", value); }
        }

        public bool DividingLines
        {
            get { return Value("DIVLINES", false); }
            set { Data.set("DIVLINES", value ? 1 : 0); }
        }

        public LayerHatchType LayerType
        {
            get { return Value("IS_LAY", LayerHatchType.SYSTEM); }
            set { Data.set("IS_LAY", (int)value); }
        }
    }
}
