// Stands in for the platform's seal definition ("SILIKON"): its values are attributes in the definition's data.
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthSealDefinition : DefinitionObject
    {
        public AthSealDefinition()
        {
            Type = "SILIKON";
        }

        public bool DetermineOnScreen
        {
            get { return Value("SCREEN", false); }
            set { Data.set("SCREEN", value ? 1 : 0); }
        }

        public bool Cons
        {
            get { return Value("CONS", false); }
            set { Data.set("CONS", value ? 1 : 0); }
        }

        public string VariantType
        {
            get { return Value("VAR", "1"); }
            set { Data.set("VAR", value); }
        }

        public bool Hatch
        {
            get { return Value("HATCH", false); }
            set { Data.set("HATCH", value ? 1 : 0); }
        }

        public bool Hatch2
        {
            get { return Value("HATCH2", false); }
            set { Data.set("HATCH2", value ? 1 : 0); }
        }

        public LayerHatchType HatchType
        {
            get { return Value("IS_HATCH", LayerHatchType.SYSTEM); }
            set { Data.set("IS_HATCH", (int)value); }
        }

        public LayerHatchType HatchType2
        {
            get { return Value("IS_HATCH2", LayerHatchType.SYSTEM); }
            set { Data.set("IS_HATCH2", (int)value); }
        }

        public LayerHatchType LayerType
        {
            get { return Value("IS_LAY", LayerHatchType.SYSTEM); }
            set { Data.set("IS_LAY", (int)value); }
        }
    }
}
