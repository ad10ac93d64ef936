// Stands in for the platform's spacer definition ("KLOTZ"): its values are attributes in the definition's data.
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthSpacerDefinition : DefinitionObject
    {
        public AthSpacerDefinition()
        {
            Type = "KLOTZ";
        }

        public bool DetermineOnScreen
        {
            get { return Value("SCREEN", false); }
            set { Data.set("SCREEN", value ? 1 : 0); }
        }

        public FormType FormType
        {
            get { return Value("FORM", FormType.Surface); }
            set { Data.set("FORM", (int)value); }
        }

        public LayerHatchType HatchType
        {
            get { return Value("IS_HATCH", LayerHatchType.SYSTEM); }
            set { Data.set("IS_HATCH", (int)value); }
        }

        public LayerHatchType LayerType
        {
            get { return Value("IS_LAY", LayerHatchType.SYSTEM); }
            set { Data.set("IS_LAY", (int)value); }
        }

        public GeometryView View
        {
            get { return Value("VIEW", GeometryView.Perspective); }
            set { Data.set("VIEW", (int)value); }
        }
    }
}
