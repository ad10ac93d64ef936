// Stands in for the platform's membrane definition ("FOLIE"): its values are attributes in the definition's data.
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthMembraneDefinition : DefinitionObject
    {
        public AthMembraneDefinition()
        {
            Type = "FOLIE";
        }

        public MembraneType MembraneType
        {
            get { return Value("FO_TYPE", MembraneType.Foil); }
            set { Data.set("FO_TYPE", (int)value); }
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

        public LayerHatchType LayerType
        {
            get { return Value("IS_LAY", LayerHatchType.SYSTEM); }
            set { Data.set("IS_LAY", (int)value); }
        }

        /// <summary>A layer (rather than a foil) has no fillet radius.</summary>
        public bool IsLayer => MembraneType == MembraneType.Layer;
    }
}
